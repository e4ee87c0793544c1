/*
 * Shows a paged, swipeable image viewer and destroys itself when the user exits. create
 * instantiates the prefab from Resources and calls SetInit, which wires the arrow and exit
 * buttons, picks the asset names for the requested image type and runs LoadTutorialImages as a
 * micro-coroutine; once loading ends, SetImages lays the pages out horizontally every _viewSize
 * units and view mode begins. Update turns a held pointer into a live offset of the page parent
 * and, on release, pages or snaps back. ScrollNext, ScrollBack and snapping all go through
 * StartImageChange, which tweens the parent and refreshes the arrows and page dots, and _isAnim
 * blocks input while that tween runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lambda
{
	public class TutorialImageObject : MonoBehaviour
	{
		/// <summary>
		/// Every value except Max keys an entry in imageDatas; asking for Max makes SetInit end at
		/// once.
		/// </summary>
		public enum TutorialImageType
		{
			None = 0,
			BattleTutorial1,
			BattleTutorial2,
			Gacha1,
			Gacha2,
			Gacha3,
			Gacha4,
			Briefing1,
			PVP1,
			PVP2,
			Mypage1,
			Hero1,
			Blacksmith1,
			Facility1,
			Max,
		}

		/// <summary>
		/// Called by InvokeEndCallBack just before the object destroys itself; SetInit keeps the
		/// existing value when passed null.
		/// </summary>
		[SerializeField]
		private Action _endCallBack;
		/// <summary>
		/// Filled by LoadTutorialImages with one slot per path; a load whose state is null leaves
		/// its slot null.
		/// </summary>
		[SerializeField]
		private Sprite[] _tutorialImages;
		[SerializeField]
		private string[] _imagePaths;
		/// <summary>
		/// Maps a tutorial and its step to an image type for the second create overload; for
		/// example GACHA step 40 gives Gacha2, which loads one page.
		/// </summary>
		public static Dictionary<TUTORIAL, Dictionary<int, TutorialImageType>> dicTutorialStatusImageType = new Dictionary<TUTORIAL, Dictionary<int, TutorialImageType>>()
		{
			{
				TUTORIAL.GACHA,
				new Dictionary<int, TutorialImageType>()
				{
					{
						10,
						TutorialImageType.Gacha1
					},
					{
						40,
						TutorialImageType.Gacha2
					},
					{
						60,
						TutorialImageType.Gacha3
					},
					{
						80,
						TutorialImageType.Gacha4
					}
				}
			},
			{
				TUTORIAL.STORY1,
				new Dictionary<int, TutorialImageType>()
				{
					{
						30,
						TutorialImageType.Briefing1
					}
				}
			},
			{
				TUTORIAL.PVP,
				new Dictionary<int, TutorialImageType>()
				{
					{
						10,
						TutorialImageType.PVP1
					}
				}
			},
			{
				TUTORIAL.MYPAGE_HERO,
				new Dictionary<int, TutorialImageType>()
				{
					{
						0,
						TutorialImageType.Mypage1
					},
					{
						20,
						TutorialImageType.Hero1
					}
				}
			},
			{
				TUTORIAL.BLACKSMITH,
				new Dictionary<int, TutorialImageType>()
				{
					{
						0,
						TutorialImageType.Blacksmith1
					}
				}
			},
			{
				TUTORIAL.FACILITY,
				new Dictionary<int, TutorialImageType>()
				{
					{
						0,
						TutorialImageType.Facility1
					}
				}
			},
		};
		/// <summary>
		/// Set in SetImages to the length of _tutorialImages, counting slots left null.
		/// </summary>
		[SerializeField]
		private int _maxPageCount;
		/// <summary>
		/// Zero-based index of the shown page, kept within 0 to _maxPageCount - 1 by ScrollNext and
		/// ScrollBack.
		/// </summary>
		[SerializeField]
		private int _nowPageCount;
		/// <summary>
		/// False until loading finishes; Update, ScrollNext and ScrollBack do nothing while it is
		/// false.
		/// </summary>
		[SerializeField]
		private bool _viewMode;
		[SerializeField]
		private bool _isSwipe;
		/// <summary>
		/// Points local to _swipeArea; the end point is kept so the release frame can judge the
		/// whole drag.
		/// </summary>
		[SerializeField]
		private Vector2 _swipeStartPos;
		[SerializeField]
		private Vector2 _swipeEndPos;
		private Color32 activeColor = new Color32(255, 248, 188, 255);
		private Color32 nonActiveColor = new Color32(167, 167, 167, 255);
		/// <summary>
		/// Used to convert screen points into _swipeArea space; falls back to the GameManager UI
		/// camera.
		/// </summary>
		[SerializeField]
		private Camera _viewportCamera;
		[SerializeField]
		[Header("Objects")]
		private GameObject _imagePreant;
		/// <summary>
		/// Reused image slots; SetImages adds slots when there are more pages and hides the extras.
		/// </summary>
		[SerializeField]
		private List<Image> _imageObjects;
		[SerializeField]
		private CustomButton _nextArrow;
		[SerializeField]
		private CustomButton _backArrow;
		[SerializeField]
		private CustomButton _exitButton;
		[SerializeField]
		private RectTransform _swipeArea;
		[SerializeField]
		private List<Image> _pointIconImages;
		[SerializeField]
		private GameObject _objectParent;
		[SerializeField]
		[Header("Prefab")]
		private GameObject _imagePrefab;
		[SerializeField]
		private GameObject _pointPrefab;
		/// <summary>
		/// Both the spacing between pages and the scroll step, in local units.
		/// </summary>
		[SerializeField]
		private float _viewSize = 540.0f;
		[SerializeField]
		[Header("Others")]
		private float _animTime;
		[SerializeField]
		private LeanTweenType _easeType;
		[SerializeField]
		private bool _isAnim;
		private LTDescr _nowTween;

		/// <summary>
		/// Asset names loaded in order, one page each; for example Hero1 yields five pages.
		/// </summary>
		private Dictionary<TutorialImageType, string[]> imageDatas = new Dictionary<TutorialImageType, string[]>()
		{
			{ TutorialImageType.None, new string[]{ 
				"None"} },
			{ TutorialImageType.BattleTutorial1,
			new string[]{ "TutorialImage_BATTLE_1" } },
			{ TutorialImageType.BattleTutorial2,
			new string[]{ "TutorialImage_BATTLE_2", "TutorialImage_BATTLE_3" } },
			{ TutorialImageType.Gacha1,
			new string[]{ "TutorialImage_GACHA_1" } },
			{ TutorialImageType.Gacha2,
			new string[]{ "TutorialImage_GACHA_2" } },
			{ TutorialImageType.Gacha3,
			new string[]{ "TutorialImage_GACHA_3", "TutorialImage_GACHA_4", "TutorialImage_GACHA_5" } },
			{ TutorialImageType.Gacha4,
			new string[]{ "TutorialImage_GACHA_6", "TutorialImage_GACHA_7" } },
			{ TutorialImageType.Briefing1,
			new string[]{ "TutorialImage_BRIEFING" } },
			{ TutorialImageType.PVP1,
			new string[]{ "TutorialImage_PVP_1" } },
			{ TutorialImageType.PVP2,
			new string[]{ "TutorialImage_PVP_2" } },
			{ TutorialImageType.Mypage1,
			new string[]{ "TutorialImage_MYPAGE_1", "TutorialImage_MYPAGE_2", "TutorialImage_MYPAGE_3", "TutorialImage_MYPAGE_4", "TutorialImage_MYPAGE_5" } },
			{ TutorialImageType.Hero1,
			new string[]{ "TutorialImage_HEROLIST_1", "TutorialImage_HERODETAIL_1", "TutorialImage_HERODETAIL_2", "TutorialImage_HEROLIST_2", "TutorialImage_HEROLIST_3" } },
			{ TutorialImageType.Blacksmith1,
			new string[]{ "TutorialImage_BLACKSMITH_1" } },
			{ TutorialImageType.Facility1,
			new string[]{ "TutorialImage_FACILITY_1" } },
		};

		public static TutorialImageObject create(Transform parent, TutorialImageType type, Action action = null, Camera viewCamera = null)
		{
			GameObject prefab = Resources.Load<GameObject>("Prefabs/Tutorial/TutorialImageObject");

			GameObject obj = Instantiate(prefab);
			// Passing false keeps the prefab's local layout under the new parent.
			obj.transform.SetParent(parent, false);

			TutorialImageObject view = obj.GetComponent<TutorialImageObject>();
			view.SetInit(type, action, viewCamera);

			return view;
		}
		public static TutorialImageObject create(Transform parent, TUTORIAL type, int step, Action action = null, Camera viewCamera = null)
		{
			// Checking both levels first means an unknown tutorial or step returns null without
			// creating anything.
			if (dicTutorialStatusImageType.ContainsKey(type) &&
				dicTutorialStatusImageType[type].ContainsKey(step))
			{
				return create(parent, dicTutorialStatusImageType[type][step], action, viewCamera);
			}
			return null;
		}

		public void SetInit(TutorialImageType type, Action action = null, Camera viewCamera = null)
		{
			if (action != null)
			{
				_endCallBack = action;
			}
			if (viewCamera != null)
			{
				_viewportCamera = viewCamera;
			}
			else
			{
				_viewportCamera = GameManager.getInstance.UICamera;
			}
			_viewMode = false;
			// Listeners are added, not replaced, so a second SetInit on the same instance adds
			// duplicate handlers.
			_nextArrow.onClick.AddListener(ScrollNext);
			_backArrow.onClick.AddListener(ScrollBack);
			_exitButton.onClick.AddListener(InvokeEndCallBack);
			// An unknown type ends at once: the callback runs and the object is destroyed before
			// any load starts.
			if (!imageDatas.ContainsKey(type))
			{
				InvokeEndCallBack();
				return;
			}
			_imagePaths = imageDatas[type];
			// The loader runs on Update frames; the subscriber runs once after it completes, and
			// AddTo disposes the subscription when this object is destroyed.
			Observable.FromMicroCoroutine(LoadTutorialImages, false, FrameCountType.Update).Subscribe((Unit _) =>
			{
				SetImages();
				// Sets arrows and dots for page 0; with a single page, exit shows in place of next
				// and back stays hidden.
				ImageChangeStartCheck();
				_objectParent.SetActive(true);
				_viewMode = true;
			}).AddTo(this);
		}

		public IEnumerator LoadTutorialImages()
		{
			_tutorialImages = new Sprite[_imagePaths.Length];
			for (int i = 0; i < _imagePaths.Length; i++)
			{
				// Cleared by the callback whether or not state is null, so the loop below waits
				// for each load in turn and pages load one after another.
				bool isLoaded = true;
				ResourceManager.load<Texture2D>("tutorial/images", _imagePaths[i], state =>
				{
					if (state != null)
					{
						Texture2D tex = state.asset<Texture2D>();
						// The sprite covers the whole texture with its pivot at the bottom-left
						// corner.
						Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
						_tutorialImages[i] = sprite;
					}
					isLoaded = false;
				});
				while (isLoaded)
				{
					yield return null;
				}
			}
			yield return null;
		}

		private void SetImages()
		{
			_maxPageCount = _tutorialImages.Length;
			if (_imageObjects.Count < _tutorialImages.Length)
			{
				// For example, 2 existing slots and 5 images add 3 image and dot pairs.
				int addObjectCount = _tutorialImages.Length - _imageObjects.Count;
				for (int i = 0; i < addObjectCount; i++)
				{
					GameObject obj = Instantiate(_imagePrefab);
					obj.transform.SetParent(_imagePreant.transform, false);
					_imageObjects.Add(obj.GetComponent<Image>());
					GameObject pointObj = Instantiate(_pointPrefab);
					// New dots go under the parent of the dot prefab, so the prefab's own parent
					// is used as the dot row.
					pointObj.transform.SetParent(_pointPrefab.transform.parent, false);
					_pointIconImages.Add(pointObj.GetComponent<Image>());
				}
			}
			float posX = 0.0f;
			for (int i = 0; i < _imageObjects.Count; i++)
			{
				if (_tutorialImages.Length > i)
				{
					_imageObjects[i].sprite = _tutorialImages[i];
					_imageObjects[i].SetNativeSize();
					_imageObjects[i].transform.localPosition = new Vector2(posX, 0.0f);
				}
				else
				{
					// An extra slot is hidden along with the dot at the same index, so
					// _pointIconImages must be at least as long as _imageObjects.
					_imageObjects[i].gameObject.SetActive(false);
					_pointIconImages[i].gameObject.SetActive(false);
				}
				// posX advances for hidden slots too; visible pages come first, at 0, _viewSize, 2
				// × _viewSize and so on.
				posX += _viewSize;
			}
		}


		void Update()
		{
			// No drag is handled before loading ends, during a page tween, or when there is a
			// single page.
			if (!_viewMode)
			{
				return;
			}
			if (_isAnim)
			{
				return;
			}
			if (_maxPageCount == 1)
			{
				return;
			}
			if (Input.GetMouseButton(0))
			{
				Vector2 swipePos = Vector2.zero;
				if (_isSwipe == false)
				{
					// The first held frame records the start and resets the end to the same point.
					RectTransformUtility.ScreenPointToLocalPointInRectangle(_swipeArea, Input.mousePosition, _viewportCamera, out swipePos);
					_swipeStartPos = swipePos;
					_swipeEndPos = swipePos;
					_isSwipe = true;
				}
				else
				{
					RectTransformUtility.ScreenPointToLocalPointInRectangle(_swipeArea, Input.mousePosition, _viewportCamera, out swipePos);
					// Current x minus start x: positive means dragging right, towards the previous
					// page.
					float subHorizerol = -(_swipeStartPos.x - swipePos.x);

					// On the first page a rightward drag is zeroed and on the last page a leftward
					// one, so the strip cannot be dragged past either end.
					if (_nowPageCount == 0)
					{
						if (subHorizerol > 0)
						{
							subHorizerol = 0;
						}
					}
					else if (_nowPageCount >= _maxPageCount - 1)
					{
						if (subHorizerol < 0)
						{
							subHorizerol = 0;
						}
					}
					float imagepagePosition = 0.0f;
					// For example, with _viewSize 540, page 2 and a drag of -100, the parent goes
					// to -1080 - 100 = -1180.
					imagepagePosition = (0.0f - (_viewSize * (_nowPageCount))) + subHorizerol;
					_imagePreant.transform.localPosition = new Vector3(imagepagePosition, 0.0f, 0.0f);
					_swipeEndPos = swipePos;
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				// A release with no recorded press is ignored.
				if (!_isSwipe)
				{
					return;
				}
				float subHorizerol = -(_swipeStartPos.x - _swipeEndPos.x);
				// More than 30 local units pages: a drag of +45 goes back, one of -45 goes
				// forward; a drag of 20 snaps back to the current page.
				if (30 < Mathf.Abs(subHorizerol))
				{
					if (subHorizerol > 0)
					{ ScrollBack(); }
					else
					{ ScrollNext(); }
				}
				else
				{
					StartImageChange(_nowPageCount);
				}
				_swipeStartPos = new Vector2(0, 0);
				_swipeEndPos = new Vector2(0, 0);
				_isSwipe = false;
			}
		}

		private void ScrollNext()
		{
			if (!_viewMode)
			{
				return;
			}
			// On the last page the index stays put and the tween only re-centres the current page.
			_nowPageCount += 1;
			if (_maxPageCount <= _nowPageCount)
			{
				_nowPageCount = _maxPageCount - 1;
			}
			StartImageChange(_nowPageCount);
		}

		private void ScrollBack()
		{
			if (!_viewMode)
			{
				return;
			}
			_nowPageCount -= 1;
			if (_nowPageCount < 0)
			{
				_nowPageCount = 0;
			}
			StartImageChange(_nowPageCount);
		}

		private void StartImageChange(int nextIndex)
		{
			// Cancelling runs the old tween's completion handler, which resets _isAnim before the
			// new tween sets it again.
			if (_nowTween != null)
			{
				AnimCancel();
			}
			// Arrows and dots reflect _nowPageCount, which every caller has already set to
			// nextIndex.
			ImageChangeStartCheck();
			// Starting from the parent's current x continues smoothly from wherever a drag left
			// it.
			float nowValue = _imagePreant.gameObject.transform.localPosition.x;
			// For example, page 3 with _viewSize 540 targets x = -1620.
			float targetValue = (0.0f - (_viewSize * (nextIndex)));
			_isAnim = true;
			_nowTween = LeanTween.value(_imagePreant, nowValue, targetValue, _animTime)
				.setOnUpdate((float value) =>
				{
					_imagePreant.gameObject.transform.localPosition = new Vector3(value, 0.0f, 0.0f);
				}
				).setOnComplete(() =>
				{
					_isAnim = false;
					ImageChangeEndCheck();
				})
				.setEase(LeanTweenType.easeOutExpo);
		}

		private void AnimCancel()
		{
			LeanTween.cancel(_nowTween.uniqueId, true);
			_nowTween = null;
		}

		/// <summary>
		/// 画像切り替え開始時のチェック
		/// </summary>
		private void ImageChangeStartCheck()
		{
			// On the last page exit replaces next; with one page, next is hidden, exit shown and
			// back hidden.
			if (_maxPageCount - 1 <= _nowPageCount)
			{
				_nextArrow.gameObject.SetActive(false);
				_exitButton.gameObject.SetActive(true);
			}
			else
			{
				_nextArrow.gameObject.SetActive(true);
				_exitButton.gameObject.SetActive(false);
			}
			if (_nowPageCount == 0)
			{
				_backArrow.gameObject.SetActive(false);
			}
			else
			{
				_backArrow.gameObject.SetActive(true);
			}
			SetPointIconColor(_nowPageCount);
		}
		/// <summary>
		/// 画像切り替え終了時用
		/// </summary>
		private void ImageChangeEndCheck()
		{
			if (_nowTween != null)
			{
				_nowTween = null;
			}
		}
		/// <summary>
		/// ページめくりの際の最下部い配置されているIconの色を指定番号のものだけ明るくする
		/// </summary>
		private void SetPointIconColor(int nowIndex)
		{
			for (int i = 0; i < _pointIconImages.Count; i++)
			{
				if (i == nowIndex)
				{
					_pointIconImages[i].color = activeColor;
				}
				else
				{
					_pointIconImages[i].color = nonActiveColor;
				}
			}
		}

		private void InvokeEndCallBack()
		{
			if (_endCallBack != null)
			{
				_endCallBack.Invoke();
			}
			// The callback runs before the destroy is requested, so it can still use this object.
			Destroy(this.gameObject);
		}
	}
}
