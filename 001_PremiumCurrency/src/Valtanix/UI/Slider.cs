namespace Valtanix.UI
{
    /// <summary>
    /// A UI slider.
    /// </summary>
    public class Slider : UnityEngine.UI.Slider
    {
    }
}
