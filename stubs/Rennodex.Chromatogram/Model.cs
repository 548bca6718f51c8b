// Stand-in for the maker's chromatogram library, which cannot be had here: the chromatogram model
// with the members the program uses. A chromatogram or method file is the XML that XmlSerializer
// writes for a ChromatogramPackage.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rennodex.Chromatogram.Model
{
    [Flags]
    public enum ChromatogramPackageDepth
    {
        Peaks = 1,
        Calibration = 2,
        Data = 4
    }

    public enum ChromatogramPurpose
    {
        Analysis,
        Adjustment
    }

    public class ChromatogramPackage
    {
        public ChromatogramProperties Properties { get; set; }

        public Chromatogram Chromatogram { get; set; }
    }

    public class ChromatogramProperties
    {
        public ChromatogramPurpose Purpose { get; set; }
    }

    public class Chromatogram
    {
        public Chromatogram()
        {
            Sample = new ChromatogramSample();
            Channels = new List<Channel>();
        }

        public string Name { get; set; }

        public bool IsMethod { get; set; }

        public int Number { get; set; }

        public DateTime AnalyseDate { get; set; }

        public string User { get; set; }

        public string Provider { get; set; }

        public ChromatogramSample Sample { get; set; }

        public List<Channel> Channels { get; set; }
    }

    public class Channel
    {
        public Channel()
        {
            Peaks = new List<Peak>();
        }

        public List<Peak> Peaks { get; set; }
    }

    public class ChromatogramSample
    {
        public ChromatogramSample()
        {
            Volume = new DeltaValue();
        }

        public string Name { get; set; }

        public string SamplingPlace { get; set; }

        public DeltaValue Volume { get; set; }
    }

    public class Peak
    {
        public Peak()
        {
            Calculation = new PeakCalculation();
            Concentration = new DeltaValue();
        }

        public string Name { get; set; }

        public string Identification { get; set; }

        public PeakCalculation Calculation { get; set; }

        public DeltaValue Concentration { get; set; }

        public CalibrationFunction CalibrationFunc { get; set; }
    }

    public class PeakCalculation
    {
        public PeakCalculation()
        {
            Concentration = new PeakConcentration();
        }

        public double Area { get; set; }

        public double Height { get; set; }

        public PeakConcentration Concentration { get; set; }
    }

    public class PeakConcentration
    {
        public double Value { get; set; }

        public static implicit operator PeakConcentration(double value)
        {
            return new PeakConcentration { Value = value };
        }
    }

    public class DeltaValue
    {
        public double Value { get; set; }

        public string Unit { get; set; }
    }

    [XmlInclude(typeof(AverageCalibrationFunction))]
    [XmlInclude(typeof(PolynomialCalibrationFunction))]
    public abstract class CalibrationFunction
    {
    }

    public class AverageCalibrationFunction : CalibrationFunction
    {
        public double K { get; set; }
    }

    public class PolynomialCalibrationFunction : CalibrationFunction
    {
        public List<double> K { get; set; }
    }
}
