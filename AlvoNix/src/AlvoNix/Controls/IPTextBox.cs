using System.Windows.Forms;

namespace AlvoNix.Controls
{
    /// <summary>
    /// Text box for an IPv4 address: only digits and dots can be typed, at most 15 characters.
    /// ToolTipText is shown while the mouse rests on the box.
    /// </summary>
    public class IPTextBox : TextBox
    {
        private readonly ToolTip _toolTip = new ToolTip();

        public IPTextBox()
        {
            MaxLength = 15;
        }

        public string ToolTipText
        {
            get { return _toolTip.GetToolTip(this); }
            set { _toolTip.SetToolTip(this, value); }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            e.Handled = !char.IsDigit(e.KeyChar) && e.KeyChar != '.' && !char.IsControl(e.KeyChar);
            base.OnKeyPress(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
