/**
 * @file ProjectSettingObject.cs
 * @brief ProjectSettingObject
 */
namespace Lambda
{
    using UnityEngine;

    /// <summary>
    /// Lets the editor create this settings asset from the Create menu, where appVersion is edited
    /// in the inspector.
    /// </summary>
    [CreateAssetMenu(menuName = "Sengoku/ProjectSettingData", fileName = "ProjectSettingData")]
    public class ProjectStringObject : ScriptableObject
    {
        public string appVersion;
    }
}
