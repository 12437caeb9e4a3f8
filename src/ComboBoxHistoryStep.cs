using System;
using SMath.Controls;
using SMath.Manager;
using System.Drawing ;

namespace ComboBoxListRegion
{
    /// <summary>
    /// Single step history.
    /// </summary>
    public class ComboBoxHistoryStep : HistoryStepBase
    {
		private string SelectedItemName ;
		private int InputColumn ;
		private int ElementSelected ;
		private ComboBoxListRegion.OutputChoiches Output ;
		private int OutputColumn ;
		private ComboBoxListCanvas.MenuType Layout ;
		private int ListBoxVisibleItems ;
		private Font TextFont ;
		private OptimizationType NumOptimization ;
		private int NumDecimalPlaces ;
		private int NumExponentialThreshold ;
		private int NumSignificantFigures ;
		private FractionsType NumFractions ;
		private bool NumTrailingZeros ;
		private bool NumOverrideDP ;

		/// <summary>
		/// Store the region state.
		/// </summary>
		/// <param name="region">History Step region</param>
		public ComboBoxHistoryStep ( ComboBoxListRegion region ) : base ( region )
		{
			// A snapshot of everything Apply writes back; any field added to the region's state
			// has to be added here, in Apply and in Equals, or undo will not restore it.
			this.SelectedItemName = region.SelectedItemName ;
			this.InputColumn = region.InputColumn ;
			this.ElementSelected = region.ElementSelected ;
			this.Output = region.Output ;
			this.OutputColumn = region.OutputColumn ;
			this.Layout = region.Layout ;
			this.ListBoxVisibleItems = region.ListBoxVisibleItems ;
			// Only the Font reference is stored, so this step shares the object with the region.
			this.TextFont = region.TextFont ;
			this.NumOptimization = region.NumOptimization ;
			this.NumDecimalPlaces = region.NumDecimalPlaces ;
			this.NumExponentialThreshold = region.NumExponentialThreshold ;
			this.NumSignificantFigures = region.NumSignificantFigures ;
			this.NumFractions = region.NumFractions ;
			this.NumTrailingZeros = region.NumTrailingZeros ;
			this.NumOverrideDP = region.NumOverrideDP ;
		}

		/// <summary>
		/// Restore the region state.
		/// </summary>
		/// <param name="region">History Step region</param>
		public override void Apply ( RegionBase region )
		{
			ComboBoxListRegion regionInst = ( region as ComboBoxListRegion ) ;
			regionInst.SelectedItemName = this.SelectedItemName ;
			regionInst.InputColumn = this.InputColumn ;
			regionInst.ElementSelected = this.ElementSelected ;
			regionInst.Output = this.Output ;
			regionInst.OutputColumn = this.OutputColumn ;
			regionInst.Layout = this.Layout ;
			regionInst.ListBoxVisibleItems = this.ListBoxVisibleItems ;
			regionInst.TextFont = this.TextFont ;
			regionInst.NumOptimization = this.NumOptimization ;
			regionInst.NumDecimalPlaces = this.NumDecimalPlaces ;
			regionInst.NumExponentialThreshold = this.NumExponentialThreshold ;
			regionInst.NumSignificantFigures = this.NumSignificantFigures ;
			regionInst.NumFractions = this.NumFractions ;
			regionInst.NumTrailingZeros = this.NumTrailingZeros ;
			regionInst.NumOverrideDP = this.NumOverrideDP ;
			
			ComboBoxListCanvas canvas = regionInst.GetCanvas() ;
			
			// Hover and click state is cleared so the restored region is not drawn with a pressed
			// or highlighted button left over from before the undo, and the highlight goes back to
			// the restored selection, which Enter commits in the list box layout.
			canvas.ControlEvent = ComboBoxListCanvas.ComboBoxEvent.None ;
			canvas.ButtonOver = ComboBoxListCanvas.Buttons.None ;
			canvas.ElementOver = this.ElementSelected ;

			// The calculation runs again after every field is restored, so results depend on the
			// restored selection and columns rather than the replaced ones.
			regionInst.CallEvaluation() ;
			
            // The base step is applied last, after the region's own state and the evaluation.
            base.Apply(region);
        }

        /// <summary>
        /// Equals method.
        /// </summary>
        /// <param name="obj">Equals method parameter.</param>
        /// <returns>True if both objects intances are the same object and they are equal.</returns>
        public override bool Equals ( object obj )
        {
			ComboBoxHistoryStep state = obj as ComboBoxHistoryStep ;
			if ( state == null ) return false ;
			// Every saved setting must match for two steps to be equal; TextFont goes through
			// object.Equals so a null font on either side is compared without throwing.
			if ( SelectedItemName != state.SelectedItemName ||
				InputColumn != state.InputColumn ||
				ElementSelected != state.ElementSelected ||
				Output != state.Output ||
				OutputColumn != state.OutputColumn ||
				Layout != state.Layout ||
				ListBoxVisibleItems != state.ListBoxVisibleItems ||
				!object.Equals ( TextFont , state.TextFont ) ||
				NumOptimization != state.NumOptimization ||
				NumDecimalPlaces != state.NumDecimalPlaces ||
				NumExponentialThreshold != state.NumExponentialThreshold ||
				NumSignificantFigures != state.NumSignificantFigures ||
				NumFractions != state.NumFractions ||
				NumTrailingZeros != state.NumTrailingZeros ||
				NumOverrideDP != state.NumOverrideDP )
				
				return false ;
				
            // Region-level equality from the base class is checked only after all of this step's
            // own fields agree.
            return base.Equals(obj);
        }

        /// <summary>
        /// Hash code getter.
        /// </summary>
        /// <returns>Actual region hash code.</returns>
        public override int GetHashCode()
        {
            // The hash comes only from the base, so steps that are equal under Equals also share a
            // hash code even though Equals compares more fields.
            return base.GetHashCode();
        }
    }
}
