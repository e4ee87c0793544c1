// Stand-in for TextMeshPro (TMPro) TMP_InputField: the same text, change and end-edit events as uGUI's InputField.
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : InputField
	{
	}
}
