using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ShewhartControlCards
{
    /// <summary>
    /// One period of a card. The period list is saved and opened with XmlSerializer, so these types
    /// keep public parameterless constructors and settable properties.
    /// </summary>
    public class PeriodsCard
    {
        public ObservableCollection<CardTable> CardComponents { get; set; }
        public string PeriodName { get; set; }
    }

    /// <summary>
    /// One component of a period with its subgroups.
    /// </summary>
    public class CardTable
    {
        public string ComponentName { get; set; }
        public ObservableCollection<SubGroup> SubgroupCollection { get; set; }
        public double Rsd { get; set; }
        public double PeriodAvgX { get; set; }
    }

    /// <summary>
    /// One row of a card: the observations of a subgroup and the values charted for it.
    /// </summary>
    public class SubGroup
    {
        public int IdRow { get; set; }
        public double XValue { get; set; }
        public double RValue { get; set; }
        public double AvgX { get; set; }
        public double AvgR { get; set; }
        public ObservableCollection<Criterion> CriterionX { get; set; }
        public ObservableCollection<Criterion> CriterionR { get; set; }
        public ObservableCollection<Peaks> WatchGroupCollection { get; set; }
        public string NoteLimitOut { get; set; }
    }

    /// <summary>
    /// A rule broken by a run of points, with the indices of those points.
    /// </summary>
    public class Criterion
    {
        public string IdCriterion { get; set; }
        public string NameCriterion { get; set; }
        public List<int> SatisfiesPoints { get; set; }
    }
}
