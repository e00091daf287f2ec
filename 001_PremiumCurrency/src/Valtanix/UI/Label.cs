namespace Valtanix.UI
{
    /// <summary>
    /// A UI text.
    /// </summary>
    public class Label : UnityEngine.UI.Text
    {
    }
}
