/*
 * The supporters panel opened from the settings popup; the back key closes it.
 */
namespace Ixrera
{
    public class SupporterPanel : DGPopup
    {
        public override void OnBackButtonPressed()
        {
            Close();
        }
    }
}
