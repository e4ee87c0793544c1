/*
 * One toggle row in the sort popup. A static factory clones either the fixed prefab or a given
 * template under a parent, then an initialize overload sets its label or job icon and its starting
 * isOn. The sort overload is on when its type equals the selected type. The generic list overload,
 * used for "all" toggles, is on only for an empty list. The job type and named overloads are on
 * when the list contains the value.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using AppManager = Lambda.AppManager;
using GameManager = Lambda.GameManager;

namespace Lambda {
    public class UISortPopUpButton: MonoBehaviour {
        [SerializeField]
        private Toggle _toggle;

        [SerializeField]
        private Image _iconImage;
        [SerializeField]
        private Image _iconImageOn;

        [SerializeField]
        private TextMeshProUGUI _buttonName;

        public Toggle toggle => _toggle;
        public TextMeshProUGUI buttonName => _buttonName;

        public void initialize(string name ,SORTTYPE sortType, SORTTYPE selectedSortType) {
            _buttonName.text = name;
            _toggle.isOn = selectedSortType == sortType;
        }
        public void initialize<T>(List<T> selectedList) {
            bool isOn = selectedList.Count == 0;
            _toggle.isOn = isOn;
        }
        public void initialize(JOBTYPE jobType, List<JOBTYPE> selectedJobTypeList) {
            setJobTypeButtonImage(jobType);
            _toggle.isOn = selectedJobTypeList.Any(n => n == jobType);
        }

        /// <summary>
        /// Returns early when the template has no label, leaving the toggle state untouched.
        /// </summary>
        public void initialize<T>(string name,T element, List<T> refineList) {
            if (_buttonName == null) {
                return;
            }
            _buttonName.text = name;
            _toggle.isOn = refineList.Any(n => n.Equals(element));
        }

        private void setJobTypeButtonImage(JOBTYPE jobType) {
            if (_iconImage == null) { return; }
            // The icon key is the job type's numeric value as a string. If the image is not ready
            // yet, the callback fetches it again after loading. Either way, the sprite and
            // material are copied to both the off and on images.
            var img = UIResourceStorage.getInstance().getImageWithLoad(((int)jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconLarge, () => {
                var image = UIResourceStorage.getInstance().getImage(((int)jobType).ToString(), UIResourceStorage.ImageResourceCategory.JobIconLarge);
                if (image != null) {
                    _iconImage.sprite = image.sprite;
                    _iconImage.material = image.material;
                    _iconImageOn.sprite = image.sprite;
                    _iconImageOn.material = image.material;
                }
            });

            if (img != null) {
                _iconImage.sprite = img.sprite;
                _iconImage.material = img.material;
                _iconImageOn.sprite = img.sprite;
                _iconImageOn.material = img.material;
            }
        }

        public static UISortPopUpButton createInstance(GameObject parent) {
            var path = "Prefabs/UI/UIItem/UISortPopUpButton";
            // Loads the fixed prefab path through LoadManager. createButton instead clones a
            // template that the popup passes in.
            GameObject prefab = LoadManager.load(path) as GameObject;
            GameObject obj = GameObject.Instantiate(prefab);
            // Passing false keeps the prefab's local transform values, and the position is then
            // reset to the parent's origin.
            obj.transform.SetParent(parent.transform, false);
            obj.transform.localPosition = Vector3.zero;

            return obj.GetComponent<UISortPopUpButton>();
        }

        public static UISortPopUpButton createButton(GameObject parent, GameObject buttonObj) {
            GameObject obj = GameObject.Instantiate(buttonObj);
            obj.transform.SetParent(parent.transform, false);
            obj.transform.localPosition = Vector3.zero;

            return obj.GetComponent<UISortPopUpButton>();
        }
    }
}
