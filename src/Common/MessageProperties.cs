using System;
using System.Windows.Forms;

namespace iwb.OpenSTAGE.Common
{
    /// <summary>
    /// Message ids, their texts and the message box
    /// </summary>
    public static class MessageProperties
    {
        public const int MSG_KEYERR_DSPD = 1;
        public const int MSG_TRIAL_INVALID = 2;

        public static string GetMessage(int id)
        {
            switch (id)
            {
                case MSG_KEYERR_DSPD:
                    return "DSPD is not installed. Install DSPD, then start again.";
                case MSG_TRIAL_INVALID:
                    return "The trial period is over, or the trial is not valid on this PC.";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Shows a modal error box
        /// </summary>
        /// <param name="owner">the owner window's handle, or IntPtr.Zero</param>
        /// <param name="text">the message</param>
        public static void ShowErrorMessage(IntPtr owner, string text)
        {
            MessageBox.Show(Control.FromHandle(owner), text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
