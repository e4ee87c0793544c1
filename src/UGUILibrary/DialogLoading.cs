/*
 * Defines a loading dialog on the static_downloading layer with no mask or background button. It
 * spins its ring image on each view update before running the base update.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lambda.UGUILibrary
{
    public class DialogLoading : DialogTaskBase
    {
        [SerializeField] protected Image image_loadingRing;
        [SerializeField] protected Vector3 ringRotateSpeed = new Vector3(0f, 10f, 0f);
        public override DialogLayerType layerType
        {
            get
            {
                return DialogLayerType.static_downloading;
            }
        }

        public override bool isUseMask 
        {
            get
            {
                return false;
            }
        }

        public override bool isUseBgButton
        {
            get
            {
                return false;
            }
        }

        protected override void UpdateDialogView()
        {
            UpdateLoadingView();
            base.UpdateDialogView();
        }

        private void UpdateLoadingView()
        {
            // Scaling by frame time makes the speed degrees per second: the default 10 around Y
            // turns the ring 1 degree every 0.1 s.
            image_loadingRing.transform.localEulerAngles += ringRotateSpeed * Time.deltaTime;
        }
    }
}
