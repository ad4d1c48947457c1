using System.Windows;

namespace ArmouryCrateKeyControl
{
    /// <summary>
    /// Tells the user that the app for this key is not installed. The OK button is both the
    /// default and the cancel button, so Enter, Esc or a click closes it.
    /// </summary>
    public partial class ROGKeyDialog : Window
    {
        public ROGKeyDialog(bool isNR2301)
        {
            InitializeComponent();

            // The NR2301 model's app is the SE package, one of the two that IsFindACUWP looks for.
            m_message.Text = isNR2301
                ? "The SE app for this key is not installed. Install it from Microsoft Store to use this key."
                : "The app for this key is not installed. Install it from Microsoft Store to use this key.";
        }
    }
}
