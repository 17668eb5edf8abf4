// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.ViewModels.DisplayRange (not
// served): the shown range of a chart axis.
namespace Agilent.SeriesM80XX.Api.Presentation.ViewModels
{
    public class DisplayRange
    {
        public DisplayRange(double minimum, double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }
    }
}
