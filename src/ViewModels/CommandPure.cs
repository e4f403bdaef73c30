/*
 * Flat data-contract forms of commands and command lists for serialization. CommandPure copies a
 * Command's values and uses ToString to turn Mode, WorkParameter, ControlAttribute and State into
 * strings. ArrayOfCommand wraps a list of CommandPure with a version, a battery name and the U, R
 * and DeltaV values. The DataMember Order values fix the order of elements in the serialized
 * output.
 */
using ActivatorViewer.Models;
using System.Runtime.Serialization;

namespace ActivatorViewer.ViewModels
{
    [DataContract]
    public class CommandPure
    {
        [DataMember(Order = 0)]
        public string Mode { get; set; } = "Pause";
        [DataMember(Order = 1)]
        public string WorkParameter { get; set; } = "I";
        [DataMember(Order = 2)]
        public double WorkValue { get; set; } = 0;
        [DataMember(Order = 3)]
        public double ControlValue { get; set; } = 0;
        [DataMember(Order = 4)]
        public string Control { get; set; } = "Equal";
        [DataMember(Order = 5)]
        public bool AsymmetricalCurrent { get; set; } = true;
        [DataMember(Order = 6)]
        public int Time { get; set; } = 1;
        [DataMember(Order = 7)]
        public double Q { get; set; } = 0.1;
        [DataMember(Order = 8)]
        public bool SelectedTime { get; set; } = false;
        [DataMember(Order = 9)]
        public bool SelectedQ { get; set; } = false;
        [DataMember(Order = 10)]
        public string State { get; set; } = "Not_Executed";
        [DataMember(Order = 11)]
        public bool Success { get; set; } = true;
        /// <summary>
        /// Data starts as an empty array, and the Command constructor never sets it, so converted
        /// commands carry no bytes.
        /// </summary>
        [DataMember(Order = 12)]
        public byte[] Data { get; set; } = new byte[0];

        /// <summary>
        /// Keeps the property defaults, such as Mode "Pause", Time 1 and Q 0.1.
        /// </summary>
        public CommandPure() { }

        /// <summary>
        /// Copies each field except Data and takes Control from ControlAttribute; a null command
        /// throws on its first access.
        /// </summary>
        public CommandPure(Command command)
        {
            this.Mode = command.Mode.ToString();
            this.WorkParameter = command.WorkParameter.ToString();
            this.WorkValue = command.WorkValue;
            this.ControlValue = command.ControlValue;
            this.Control = command.ControlAttribute.ToString();
            this.AsymmetricalCurrent = command.AsymmetricalCurrent;
            this.Time = command.Time;
            this.Q = command.Q;
            this.SelectedTime = command.SelectedTime;
            this.SelectedQ = command.SelectedQ;
            this.State = command.State.ToString();
            this.Success = command.Success;
        }
    }

    [DataContract]
    public class ArrayOfCommand
    {
        [DataMember(Order = 0)]
        public string Version { get; set; }
        [DataMember(Order = 1)]
        public string NameBattery { get; set; }
        [DataMember(Order = 2)]
        public double U { get; set; }
        [DataMember(Order = 3)]
        public double R { get; set; }
        [DataMember(Order = 4)]
        public int DeltaV { get; set; }
        /// <summary>
        /// Commands has no initializer, so it stays null until assigned, like the other properties
        /// of this class.
        /// </summary>
        [DataMember(Order = 5)]
        public System.Collections.Generic.List<CommandPure> Commands { get; set; }

        public ArrayOfCommand() { }
    }
}
