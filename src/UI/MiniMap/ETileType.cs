namespace UI.MiniMap
{
    /// <summary>
    /// Kind of a minimap marker; its number picks the marker prefab of the minimap view.
    /// </summary>
    public enum ETileType
    {
        Default = 0,
    }
}
