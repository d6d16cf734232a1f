namespace TurboVUi
{
    /// <summary>
    /// Raised (asynchronously) after ICU has written new settings.
    /// </summary>
    public delegate void OnApplyICUSettingsDel();
}
