/*
 * Which objects are collected for a navigation build: all, within a volume or children only.
 */
namespace UnityEngine.AI
{
    public enum CollectObjects
    {
        All,
        Volume,
        Children,
    }
}
