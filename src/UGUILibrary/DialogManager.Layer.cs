using System.Collections.Generic;

namespace Lambda.UGUILibrary
{
    public partial class DialogManager
    {
        /// <summary>
        /// Registers a new dialog: one on the auto layer raises openDialogCount, a static-layer one
        /// joins staticLayerDialogs and takes its fixed sibling index. RemoveDialog undoes this.
        /// </summary>
        private void CreateDialog_Step2<T>(T dialog) where T : UIDialogBase
        {
            if (dialog.IsAutoIncrementLayer())
            {
                openDialogCount++;
                return;
            }
            if (staticLayerDialogs == null)
            {
                staticLayerDialogs = new List<UIDialogBase>();
            }
            staticLayerDialogs.Add(dialog);
            UpdateStaticLayerDialogs();
        }
    }
}
