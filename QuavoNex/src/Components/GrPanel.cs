/*
 * Paints a panel background either as a horizontal two-colour gradient or, when the assigned
 * ImageList holds at least one image, by stretching that list's last image over the client area.
 * The ImagesList, Color1, Color2 and ShadingCenter setters store their value and call Invalidate,
 * so the next OnPaint redraws with it. ShadingCenter is clamped into 0 to 1 before it is stored.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace QuavoNex.Components
{
	public class GrPanel : Panel
	{
		private Color _Color1;
		private Color _Color2;
		private float _fShadingCenter = .5f;
		private ImageList _imlImages = null;

		private System.ComponentModel.IContainer components = null;



		/// <summary>
		/// Both colours start as Silver, so the gradient looks like a flat fill until Color1 or
		/// Color2 is changed.
		/// </summary>
		public GrPanel()
		{
			InitializeComponent();
			this.Color1 = Color.Silver;
			this.Color2 = Color.Silver;
		}

		public GrPanel(System.ComponentModel.IContainer container)
		{
			// Registers the panel with the given container so it is disposed along with that
			// container.
			container.Add(this);
			InitializeComponent();
			this.Color1 = Color.Silver;
			this.Color2 = Color.Silver;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Graphics g = e.Graphics;
			if (this.ImagesList == null || this.ImagesList.Images.Empty)
			{
				// The brush runs across the full width at mid-height, so colour changes only from
				// left to right.
				LinearGradientBrush MyBrush = new LinearGradientBrush(new Point(0, this.Height / 2), new Point(this.Width, this.Height / 2), _Color1, _Color2);
				// Puts Color2 at the ShadingCenter fraction of the width and Color1 at both edges;
				// with 0.5 and a width of 200, the Color2 peak falls at x = 100.
				MyBrush.SetBlendTriangularShape(_fShadingCenter);
				g.FillRectangle(MyBrush, ClientRectangle);
				MyBrush.Dispose();
			}
			else
			{
				// Only the last image in the list is drawn, stretched to fill the client area.
				g.DrawImage(_imlImages.Images[_imlImages.Images.Count - 1], ClientRectangle);
			}
		}


		#region Public members

		[
		Category("Appearance"),
		Description("Control image list")
		]
		public ImageList ImagesList
		{
			get { return _imlImages; }
			set
			{
				_imlImages = value;
				this.Invalidate();
			}
		}


		[
		Category("Appearance"),
		Description("Control first color")
		]
		public Color Color1
		{
			get { return _Color1; }
			set { _Color1 = value; this.Invalidate(); }
		}


		[
		Category("Appearance"),
		Description("Control second color")
		]
		public Color Color2
		{
			get { return _Color2; }
			set { _Color2 = value; this.Invalidate(); }
		}


		[
		Category("Appearance"),
		DefaultValue(.5f),
		Description("Relative position of maximum color intensity")
		]
		public float ShadingCenter
		{
			get { return _fShadingCenter; }
			// Clamps the value before storing it, so 1.7 becomes 1.0 and -0.2 becomes 0.0.
			set { value = Math.Max(0.0f, Math.Min(1.0f, value)); _fShadingCenter = value; this.Invalidate(); }
		}
		#endregion


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
	}
}
