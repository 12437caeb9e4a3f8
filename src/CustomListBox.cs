/*
 * Paints each item of a list box that holds Term arrays. An item that is a single term starting
 * with a quote is drawn as text, without its outer quote characters. Any other item is rendered as
 * a math region built with the SessionProfile field, with an error marker as the fallback.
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
	/// This class provides a specific list for items with Math.Regions rendering.
	/// </summary>
	internal class CustomListBox : ListBox
	{
		public SessionProfile SessionProfile ;
		private StringFormat ItemSF = new StringFormat () ;
		
		/// <summary>
		/// Custom constructor.
		/// </summary>
		public CustomListBox ()
		{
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
			// A draw call with index -1 carries no item and is skipped.
			if ( e.Index == -1 ) return ;
			e.DrawBackground() ;
			e.DrawFocusRectangle () ;
			// Items must hold Term arrays; other objects fail this cast.
			Term[] terms = ( Term[] ) Items[e.Index] ;
			if ( terms.Length == 1 && terms[0].Text.StartsWith ( "\"" ) )
			{
				// The text box spans the list's own Width, not a drop-down width.
				RectangleF r = new RectangleF ( e.Bounds.Left + 2, e.Bounds.Top , Width , ItemHeight ) ;
				string txt = Implementer.DecodedTermText ( terms[0] ) ;
				using ( SolidBrush brush = new SolidBrush ( e.ForeColor ) )
				{
					// The first and last characters are cut off, removing the quotes.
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
					// A term that cannot be laid out is replaced by "#" marked as the error term.
					reg.Terms = new Term[] { new Term ( "#" , TermType.Function , 0 ) } ;
					reg.ErrorTerm = 0 ;
					reg.PrePainter() ;
				}
				int x = e.Bounds.Left ;
				// Vertical offset aligns the region's middle line with the row centre, less 3
				// pixels.
				int y = e.Bounds.Top - 3 + ItemHeight / 2 - (int) reg.MiddleLine ;
				reg.DrawToBitmap ( SMath.Drawing.Graphics.Specifics.GraphicsFromNativeCanvas<Graphics> ( e.Graphics ) , new Point ( x , y ) ) ;
				// A new region is built for every draw, so it is disposed right after painting.
				reg.Dispose () ;
			}
			base.OnDrawItem ( e ) ;
		}
    }
}
