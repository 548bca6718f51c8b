using Rennodex.Chromatogram.Model;

namespace ShewhartControlCards
{
    /// <summary>
    /// A library peak together with its chromatogram and the calibration data the cards use.
    /// </summary>
    public class Peaks
    {
        public Chromatogram ChromatogramData { get; set; }
        public Peak PeakData { get; set; }
        public bool IsMethod { get; set; }
        public string PeakNameWithGraduirK { get; set; }
        public double GraduirKoef { get; set; }
        public int Degree { get; set; }
    }
}
