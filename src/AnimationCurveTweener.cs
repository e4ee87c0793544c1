/*
 * Holds inspector-set animation curves and hands them out grouped by purpose. The component picks
 * one open group and one close group from its list, and each group sorts its curves into position,
 * scale, rotation and fade slots by tween type. RefreshData on the component selects the groups
 * and then refreshes each group, so most slot getters return null until it has run. TweenCurveData
 * turns a tween progress value into an output value through its curve, its min/max range and a
 * per-type factor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimationCurveTweener : MonoBehaviour {

   /// <summary>
   /// RefreshData takes the first entry for each showType, so later entries with the same type are
   /// ignored.
   /// </summary>
   public List<AnimationCurveGroupData> tweenCurveGroups;


   /// <summary>
   /// Holds the selected group for each AnimType. CheckInitData creates it lazily with both keys
   /// present and their values null.
   /// </summary>
   private Dictionary<AnimationCurveGroupData.AnimType,AnimationCurveGroupData> AnimationcurveGroupDataDict;


      
   void Awake()
   {
       CheckInitData();        
   }


   public AnimationCurveGroupData GetOpenCurveData()
   {
       CheckInitData();
       return AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.open];
   }

   public AnimationCurveGroupData GetCloseCurveData()
   {
       CheckInitData();
       return AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.close];
   }



   [ContextMenu("Refresh Data")]
   public void RefreshData()
   {
       CheckInitData();
       // List.Find returns null when no group has the type, which is why each group's RefreshData
       // call below is guarded.
       AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.open] = tweenCurveGroups.Find(obj => obj.showType == AnimationCurveGroupData.AnimType.open);
       AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.close] = tweenCurveGroups.Find(obj => obj.showType == AnimationCurveGroupData.AnimType.close);

       if(AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.open] != null)
       {
           AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.open].RefreshData();
       }
       if(AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.close] != null)
       {
           AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.close].RefreshData();
       }

   }

   [ContextMenu("Clear Data")]
   public void ClearData()
   {
       // Clear removes the keys as well as the values. The dictionary stays non-null, so
       // CheckInitData will not add the keys back, and RefreshData must run again before either
       // getter is used.
       if (AnimationcurveGroupDataDict != null)
       {
           AnimationcurveGroupDataDict.Clear();
       }
   }






   void CheckInitData()
   {
       // Seeding both keys with null lets the getters use the indexer before RefreshData without a
       // missing-key exception.
       if (AnimationcurveGroupDataDict == null)
       {
           AnimationcurveGroupDataDict = new Dictionary<AnimationCurveGroupData.AnimType, AnimationCurveGroupData>();
           AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.open] = null;
           AnimationcurveGroupDataDict[AnimationCurveGroupData.AnimType.close] = null;
       }
   }
}




[Serializable]
public class AnimationCurveGroupData
{
  public enum AnimType
  {
      open,
      close      
  }


   /// <summary>
   /// Slots 0, 1 and 2 are x, y and z. Each slot holds the first curve of that tween type, or null
   /// if there is none.
   /// </summary>
   private TweenCurveData[] _tweenCurve_Pos_XYZ;
   private TweenCurveData[] _tweenCurve_Scale_XYZ;
   private TweenCurveData[] _tweenCurve_Rotate_XYZ;
   private List<TweenCurveData> _tweenCurve_Fade;


   public AnimType showType;
   public List<TweenCurveData> tweenCurves;


   public TweenCurveData[] TweenCurve_Pos_XYZ
   {
       get
       {
         return this._tweenCurve_Pos_XYZ;
       }
   }

   public TweenCurveData[] TweenCurve_Scale_XYZ
   {
       get
       {
           // Unlike the position and rotation getters, this one fills its slots the first time it
           // is read. Once the array exists it is not rebuilt here, even if all three slots stayed
           // null.
           if (this._tweenCurve_Scale_XYZ == null || this._tweenCurve_Scale_XYZ.Length == 0)
           {
               this._tweenCurve_Scale_XYZ = new TweenCurveData[3];

               if (tweenCurves != null)
               {
                    this._tweenCurve_Scale_XYZ[0] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.scale_x);
			        this._tweenCurve_Scale_XYZ[1] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.scale_y);
			        this._tweenCurve_Scale_XYZ[2] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.scale_z);
               }
           }

         return this._tweenCurve_Scale_XYZ;
       }
   }

   public TweenCurveData[] TweenCurve_Rotate_XYZ
   {
       get
       {
         return this._tweenCurve_Rotate_XYZ;
       }
   }

   public List<TweenCurveData> TweenCurve_Fade
   {
       get
       {
         return this._tweenCurve_Fade;
       }
   }



   [ContextMenu("Refresh Data")]
   public void RefreshData()
   {
        // When tweenCurves is null nothing changes, so earlier slots and a null fade list remain.
        if(tweenCurves != null)
         {

             if (this._tweenCurve_Pos_XYZ == null || this._tweenCurve_Pos_XYZ.Length == 0) {
			        this._tweenCurve_Pos_XYZ = new TweenCurveData[3];
		    }
            
            if (this._tweenCurve_Scale_XYZ == null || this._tweenCurve_Scale_XYZ.Length == 0) {
			        this._tweenCurve_Scale_XYZ = new TweenCurveData[3];
		    }
            
            if (this._tweenCurve_Rotate_XYZ == null || this._tweenCurve_Rotate_XYZ.Length == 0) {
                    this._tweenCurve_Rotate_XYZ = new TweenCurveData[3];
            }
            


            this._tweenCurve_Pos_XYZ[0] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.pos_x);
            this._tweenCurve_Pos_XYZ[1] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.pos_y);
            this._tweenCurve_Pos_XYZ[2] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.pos_z);

            this._tweenCurve_Scale_XYZ[0] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.scale_x);
            this._tweenCurve_Scale_XYZ[1] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.scale_y);
            this._tweenCurve_Scale_XYZ[2] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.scale_z);


            this._tweenCurve_Rotate_XYZ[0] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.rotate_x);
            this._tweenCurve_Rotate_XYZ[1] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.rotate_y);
            this._tweenCurve_Rotate_XYZ[2] = tweenCurves.Find(obj => obj.tweenType == TweenCurveData.TweenType.rotate_z);

            // Fade keeps every alpha curve in list order, instead of one slot per axis.
            this._tweenCurve_Fade = tweenCurves.FindAll(obj => obj.tweenType == TweenCurveData.TweenType.alpha);


            if (this._tweenCurve_Fade == null)
            {
                this._tweenCurve_Fade = new List<TweenCurveData>();
            }; 
         }
    }


}

[Serializable]
public class TweenCurveData
{
	public enum TweenType
	{
		pos_x,
		pos_y,
		pos_z,
		scale_x,
		scale_y,
		scale_z,
		rotate_x,
		rotate_y,
		rotate_z,
        alpha,
	}

	public TweenType tweenType;
	public bool isActive = true;
	public AnimationCurve curve;
    public CanvasGroup targetObject;

    /// <summary>
    /// When true, EvaluteValue skips the screen-size and 360-degree multipliers and returns only
    /// the value mapped into min..max.
    /// </summary>
    [HideInNormalInspectorAttribute]
    public bool noUseRangeFactor = false;

	public float min;
	public float max = 1f;

	/// <summary>
	/// The curve value v becomes (v × (max − min) + min) × factor. The factor is 360 for rotation,
	/// Screen.width for pos_x, Screen.height for pos_y, and 1 otherwise. Example: v = 0.5 with
	/// range 0..1 gives 180 for rotate_y, or 540 for pos_x on a 1080-pixel-wide screen.
	/// </summary>
	public float EvaluteValue(float tweenValue, float defaultValue)
	{
		AutoFixParameters();
        if (curve != null)
        {
            float rangeFactor = 1f;
            if (!noUseRangeFactor)
            {
                // 回転なら角度分足す
                if (tweenType == TweenType.rotate_x || tweenType == TweenType.rotate_y || tweenType == TweenType.rotate_z)
                {
                    rangeFactor = 360f;
                }

                if (tweenType == TweenType.pos_x)
                {
                    rangeFactor = Screen.width;
                }

                if (tweenType == TweenType.pos_y)
                {
                    rangeFactor = Screen.height;
                }
            }
            return ((curve.Evaluate(tweenValue) * (max - min)) + min) * rangeFactor;
        }
        else
        {
            return defaultValue;
        }
		
	}

	/// <summary>
	/// A range where min and max are both 0 is widened to 0..1, so a zero range does not flatten
	/// every result to 0. This change to max is stored on the object.
	/// </summary>
	private void AutoFixParameters()
	{
		if (this.min == 0f && this.max == 0f)
		{
			this.max = 1f;
		}
	}
}
