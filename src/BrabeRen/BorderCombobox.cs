using System.Drawing;
using System.Windows.Forms;

namespace BrabeRen
{
    public class BorderCombobox : ComboBox
    {
        private const int WM_PAINT = 0x000F;

        private Color borderColor = Color.Black;
        private ButtonBorderStyle borderStyle = ButtonBorderStyle.Solid;

        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                Invalidate();
            }
        }

        public ButtonBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                Invalidate();
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT)
            {
                using (Graphics g = Graphics.FromHwnd(Handle))
                {
                    ControlPaint.DrawBorder(g, ClientRectangle, borderColor, borderStyle);
                }
            }
        }
    }
}
