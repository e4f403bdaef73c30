/*
 * Holds one activator program together with its results: the command list, the measurements
 * recorded for it, the battery name, U, R, DeltaV and a version string. The full constructor fills
 * every omitted argument with the same defaults the empty constructor uses, then sums each
 * command's Duration into TotalTime. TotalTime is computed only at that moment, so later edits to
 * Commands do not update it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ActivatorViewer.Models
{
    internal class  ActivatorModel
    {
        public string Version { get; set; } = "20.20.00.0.0000";
        public ActivatorModel()
        {
            Commands = new ObservableCollection<Command>();
            Measurements = new ObservableCollection<Measurement>();
            // 300 is the default DeltaV here and in the full constructor, so both paths agree.
            DeltaV = 300;
            NameBattery = Resources.Strings.Unnumbered;
        }

        /// <summary>
        /// Only task is required; it must not be null because its items are summed below.
        /// </summary>
        public ActivatorModel(ObservableCollection<Command> task, ObservableCollection<Measurement> measurements = null,
                string nameBattery = null, int? deltaV = null, double? u = null, double? r = null, string version = null)
        {
            Commands = task;
            Measurements = measurements ?? new ObservableCollection<Measurement>();
            DeltaV = deltaV ?? 300;
            NameBattery = nameBattery ?? Resources.Strings.Unnumbered;
            U = u ?? 0;
            R = r ?? 0;
            Version = version ?? "20.20.00.0.0000";

            // The sum starts from a zero TimeSpan, so an empty list gives zero; for example,
            // commands of 60 s and 30 s give 00:01:30.
            TotalTime = Commands.Aggregate(new TimeSpan(), (duration, item) => duration + item.Duration);
        }
        
        public ObservableCollection<Command> Commands { get; set; }

        public ObservableCollection<Measurement> Measurements { get; set; }

        public string NameBattery { get; set; }

        public double U { get; set; }
        public double R { get; set; }
        public TimeSpan TotalTime { get; set; }
        public int DeltaV { get; set; }

    }
}
