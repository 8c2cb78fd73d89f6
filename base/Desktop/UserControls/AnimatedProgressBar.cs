using System.Windows.Controls;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// A progress bar that runs its indeterminate animation until some progress is made.
    /// </summary>
    public class AnimatedProgressBar : ProgressBar
    {
        public AnimatedProgressBar()
        {
            this.IsIndeterminate = true;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            this.IsIndeterminate = newValue <= this.Minimum;
        }
    }
}
