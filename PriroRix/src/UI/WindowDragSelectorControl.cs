/*
 * A user control for picking a window on screen: the user presses the left button on it and drags
 * over other windows. Mouse down captures the mouse and shows a cross cursor. While capture is
 * held, each WM_MOUSEMOVE finds the window under the cursor, repaints the previously outlined
 * window, raises SelectedWindowChanged and draws a black border into the new window. WM_LBUTTONUP
 * drops capture, restores the cursor, repaints the last outlined window and raises WindowSelected.
 * The bIsDragging flag gates both the move and release paths.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Drawing;

namespace PriroRix.UI
{
    public class WindowDragSelectorControl : System.Windows.Forms.UserControl
    {
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONUP = 0x0202;

        /// <summary>
        /// Handle of the window last outlined; zero until the first move during a drag, and it
        /// keeps the picked window after release.
        /// </summary>
        private IntPtr selectedWindow = IntPtr.Zero;
        // mouse button is down and the mouse has been captured
        private bool bIsDragging = false;
        /// <summary>
        /// Cursor shown before the drag began; restored and cleared on release.
        /// </summary>
        private Cursor oldCursor;
        /// <summary>
        /// When true, the window under the cursor is replaced by its top-level parent, so hovering
        /// a child control yields its containing window.
        /// </summary>
        private bool bTopLevelWindowsOnly = false;

        private System.ComponentModel.Container components;

        public WindowDragSelectorControl()
        {
            InitializeComponent();
        }

        public IntPtr SelectedWindow
        {
            get { return selectedWindow; }
        }

        private EventHandler selectedWindowChanged;
        public event System.EventHandler SelectedWindowChanged
        {
            // Synchronized locks the instance during add and remove, so concurrent subscribers
            // cannot lose each other's handler.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                selectedWindowChanged += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                selectedWindowChanged -= value;
            }

        }
        private void FireSelectedWindowChanged()
        {
            // Reading the field into a local means the null check and the call see the same
            // delegate even if a handler is removed in between. Handlers receive null as the event
            // args, not EventArgs.Empty.
            EventHandler handler = selectedWindowChanged;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        private EventHandler windowSelected;
        public event System.EventHandler WindowSelected
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                windowSelected += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                windowSelected -= value;
            }

        }
        private void FireWindowSelected()
        {
            EventHandler handler = windowSelected;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        public bool TopLevelWindowsOnly
        {
            get { return this.bTopLevelWindowsOnly; }
            set { this.bTopLevelWindowsOnly = value; }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.BackColor = Color.White;
            this.Name = "WindowDragSelectorControl";
            this.Size = new System.Drawing.Size(96, 96);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.WindowDragSelectorControl_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WindowDragSelectorControl_MouseDown);
        }
        #region Mouse handlers

        protected override void WndProc(ref Message m)
        {
            // The messages are only inspected here; base.WndProc still runs for every message, so
            // normal processing continues.
            switch (m.Msg)
            {
                // left mouse was released
                case WM_LBUTTONUP:
                    //NOTE: the WM_LBUTTONUP message is sent for every mouse mouse event (ie, every time we click the mouse outside the
                    //      WindowDragSelectorControl. The correct approach would be to use the WM_CAPTURECHANGED message but the capture
                    //      message is not sent when the mouse is released??!
                    ReleaseMouse();
                    break;
                // mouse has moved
                case WM_MOUSEMOVE:
                    ProcessMouseMove();
                    break;
            }

            base.WndProc(ref m);
        }

        private void WindowDragSelectorControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                CaptureMouse();
        }
        private void CaptureMouse()
        {
            // The guard keeps a second press from overwriting oldCursor with the cross cursor.
            if (!bIsDragging)
            {
                bIsDragging = true;

                // Capture sends mouse messages to this control even while the cursor is over other
                // windows, which is how WndProc sees moves across the screen.
                USER32.SetCapture(this.Handle);

                oldCursor = this.Cursor;
                this.Cursor = Cursors.Cross;
            }
        }
        private void ReleaseMouse()
        {
            if (bIsDragging)
            {
                bIsDragging = false;

                USER32.ReleaseCapture();

                this.Cursor = oldCursor;
                oldCursor = null;

                //NOTE: this is not a complete solution as we only erase the previously outlined window, if the
                //windows position and/or zOrder has changed, the new drawing will incorrectly erase the window decorations
                if (selectedWindow != IntPtr.Zero)
                    WindowHelper.RefreshWindow(selectedWindow);

                // Raised after the outline is erased; SelectedWindow still holds the picked handle
                // for handlers to read.
                FireWindowSelected();
            }
        }
        #endregion

        private IntPtr GetWindowFromPoint(POINT pos)
        {
            IntPtr hWnd = USER32.WindowFromPoint(pos);
            if (bTopLevelWindowsOnly)
                hWnd = WindowHelper.GetTopLevelParentWindow(hWnd);
            return hWnd;
        }
        private void ProcessMouseMove()
        {
            // only process if we have captured the mouse
            if (bIsDragging)
            {
                POINT pos = new POINT(Cursor.Position);

                IntPtr curWnd = GetWindowFromPoint(pos);
                // Repeated moves over the same window do nothing, so the outline is drawn once per
                // change of window.
                if (curWnd != selectedWindow)
                {
                    // redraw the previously outlined window to 'normal'
                    if (selectedWindow != IntPtr.Zero)
                        WindowHelper.RefreshWindow(selectedWindow);

                    // Order matters: the old window is repainted first, then SelectedWindow is
                    // updated so SelectedWindowChanged handlers read the new handle, then the new
                    // window is outlined.
                    selectedWindow = curWnd;

                    FireSelectedWindowChanged();

                    OutlineWindow(selectedWindow);
                }
            }
        }
        private void OutlineWindow(IntPtr hWnd)
        {
            RECT rcWindow;
            // Only the width and height are used, because a window DC has its origin at the
            // window's own top-left corner.
            USER32.GetWindowRect(hWnd, out rcWindow);

            // flash the border
            int penWidth = 4;

            IntPtr hWndDC = USER32.GetWindowDC(hWnd);
            if (hWndDC != IntPtr.Zero)
            {
                using (Pen pen = new Pen(Color.Black, penWidth))
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHdc(hWndDC))
                        g.DrawRectangle(pen, penWidth / 2, penWidth / 2, rcWindow.Width - penWidth, rcWindow.Height - penWidth);
            }
            USER32.ReleaseDC(hWnd, hWndDC);
        }



        private void WindowDragSelectorControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            using (Graphics g = e.Graphics)
            {
                System.Drawing.Size s = this.ClientSize;
                System.Drawing.Point cs = new System.Drawing.Point(s);
                cs.X /= 2;
                cs.Y /= 2;

                // The crosshair spans 80% of the smaller side; at the default 96x96 the diameter
                // is 76, so the lines run from 10 to 86 around the centre 48.
                int diameter = Math.Min(s.Width, s.Height) * 8 / 10;

                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                using (Pen pen = new Pen(Color.Black, 1.0f))
                {
                    // One is subtracted because DrawRectangle also paints the right and bottom
                    // edge pixels.
                    g.DrawRectangle(pen, 0, 0, s.Width - 1, s.Height - 1);

                    // vertical line
                    g.DrawLine(pen, cs.X, cs.Y - diameter / 2, cs.X, cs.Y + diameter / 2);
                    // horizontal line
                    g.DrawLine(pen, cs.X - diameter / 2, cs.Y, cs.X + diameter / 2, cs.Y);

                    // The circle is about half the crosshair's size; with diameter 76 it starts at
                    // 48-19-1.5=27.5 and is 38+2.5=40.5 across.
                    g.DrawEllipse(pen, cs.X - diameter / 4 - 1.5f, cs.Y - diameter / 4 - 1.5f, diameter * 2 / 4 + 2.5f, diameter * 2 / 4 + 2.5f);
                }
            }
        }
    } // class
} // namespace
