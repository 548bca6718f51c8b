using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ShewhartControlCards
{
    /// <summary>
    /// The peaks of one subgroup while the rows of a period are built.
    /// </summary>
    public class CollectionSubgroup
    {
        public ObservableCollection<Peaks> ListSubgroup { get; set; }
    }

    /// <summary>
    /// The calibration coefficients of one subgroup.
    /// </summary>
    public class CoefficientsSubgroup
    {
        public List<GraduirKoefComponent> ListSubgroup { get; set; }
    }

    /// <summary>
    /// One calibration coefficient of a peak, named after the peak and the coefficient index.
    /// </summary>
    public class GraduirKoefComponent
    {
        public Peaks PeakData { get; set; }
        public string Name { get; set; }
        public double Koefficient { get; set; }
    }

    /// <summary>
    /// A peak with all coefficients of its polynomial calibration.
    /// </summary>
    public class ComponentWithKoef
    {
        public List<double> Koeffs { get; set; }
        public Peaks PeakData { get; set; }
    }
}
