/*
 * Draws a drop-down list whose items are Term arrays through owner drawing. An item that is a
 * single term beginning with a quote is drawn as plain text. Any other item is laid out as a
 * MathRegion built from the SessionProfile field and painted at the item's position.
 */
using System;
using System.Windows.Forms ;
using SMath.Manager ;
using SMath.Controls ;
using System.Drawing ;
using SMath.Drawing ;

namespace ComboBoxListRegion
{
	/// <summary>
	/// This class provides a specific ComboBox for items with Math.Regions rendering.
	/// </summary>
	internal class CustomComboBox : ComboBox
	{
		public SessionProfile SessionProfile ;
		private StringFormat ItemSF = new StringFormat () ;
		
		/// <summary>
		/// Custom constructor.
		/// </summary>
		public CustomComboBox ()
		{
			// DropDownList stops typed input, so the only values are the drawn items.
			DropDownStyle = ComboBoxStyle.DropDownList ;
			DrawMode = DrawMode.OwnerDrawFixed ;
			
			ItemSF.Alignment = StringAlignment.Near ;
			ItemSF.LineAlignment = StringAlignment.Center ;
		}

		/// <summary>
		/// Custom item paint method.
		/// </summary>
		/// <param name="e">Item event info.</param>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{ 
			// Index -1 has no item to draw, so this returns before indexing Items.
			if ( e.Index == -1 ) return ;
			e.DrawBackground() ;
			e.DrawFocusRectangle () ;
			// Each item must be a Term array, or this cast throws.
			Term[] terms = ( Term[] ) Items[e.Index] ;
			if ( terms.Length == 1 && terms[0].Text.StartsWith ( "\"" ) )
			{
				// The width is DropDownWidth, so text can span the open list.
				RectangleF r = new RectangleF ( e.Bounds.Left + 2, e.Bounds.Top , DropDownWidth , ItemHeight ) ;
				string txt = Implementer.DecodedTermText ( terms[0] ) ;
				using ( SolidBrush brush = new SolidBrush ( e.ForeColor ) )
				{
					// Substring drops the first and last characters, the enclosing quotes.
					e.Graphics.DrawString ( txt.Substring ( 1, txt.Length - 2 ) , e.Font , brush , r , ItemSF ) ;
				}
			}
			else
			{
				MathRegion reg = new MathRegion ( SessionProfile ) ;
				reg.BackColor = Color.Transparent ;
				reg.Font = new FontInfo ( e.Font.Name , e.Font.Size , e.Font.Style ) ;
				reg.TextColor = e.ForeColor ;
				try
				{
					reg.Terms = terms ;
					reg.PrePainter() ;
				}
				catch
				{
					// If layout fails, a single "#" term flagged as error term 0 is painted
					// instead.
					reg.Terms = new Term[] { new Term ( "#" , TermType.Function , 0 ) } ;
					reg.ErrorTerm = 0 ;
					reg.PrePainter() ;
				}
				int x = e.Bounds.Left ;
				// Centres the region's middle line on the item, raised 3 pixels: Top 20,
				// ItemHeight 16, MiddleLine 7 gives 20-3+8-7=18.
				int y = e.Bounds.Top - 3 + ItemHeight / 2 - (int) reg.MiddleLine ;
				reg.DrawToBitmap ( SMath.Drawing.Graphics.Specifics.GraphicsFromNativeCanvas<Graphics> ( e.Graphics ) , new Point ( x , y ) ) ;
				reg.Dispose () ;
			}
			base.OnDrawItem ( e ) ;
		}
    }
}
