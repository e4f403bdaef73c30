/*
 * Describes one step of an activator program and the data that goes with it, in a form
 * XmlSerializer can read and write. Several setters keep linked fields consistent. Entering Pause
 * turns a Q limit into a time limit. Changing WorkParameter swaps the work and control values.
 * Turning the restriction off and on again saves and restores which limits were selected. Setting
 * State picks the row brush. CommandEx adds the measurements taken during a step, Measurement is
 * one recorded sample, and the enums supply mode, parameter, state and control choices with
 * display descriptions.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using System.Xml.Serialization;

namespace ActivatorViewer.Models
{
    [XmlRoot(ElementName = "Command")]
    public class Command
    {
        #region private field

        /// <summary>
        /// Which limit ends the step: time, charge Q, or neither.
        /// </summary>
        private bool _selectedTime;
        private bool _selectedQ;
        private StateCommand _state;
        private Parameter _workParameter;
        private int _time;
        private double _workValue;
        private double _controlValue;
        private double _q;
        private SolidColorBrush _color;
        private double _restrictionQ;
        private double _currentQ;
        private TimeSpan _duration;
        private ModeWork _mode;
        /// <summary>
        /// Selection saved when EnabledRestriction is set to false, and restored when it is set
        /// back to true.
        /// </summary>
        private bool oldSelectionTime;
        private bool oldSelectionQ;
        /// <summary>
        /// Defaults are a Pause step driven by current, lasting one time unit, with Q starting
        /// equal to its 0.1 lower limit.
        /// </summary>
        public Command()
        {
            _mode = ModeWork.Pause;
            _workParameter = Parameter.I;
            AsymmetricalCurrent = true;
            _time = 1;
            _restrictionQ = 0.1;
            _q = _restrictionQ;
            _selectedTime = false;
            _selectedQ = false;
            _state = StateCommand.Not_Executed;
            Success = true;
            _color = new SolidColorBrush(Colors.Transparent);
            ControlAttribute = Control.Equal;
            _currentQ = 0;
            _duration = new TimeSpan();
            oldSelectionQ = false;
            oldSelectionTime = false;
            WorkValue = 0;
            ControlValue = 0;
        }

        /// <summary>
        /// Copy constructor; a null source yields the same defaults as the parameterless
        /// constructor. The brush is assigned by reference, so both copies share one
        /// SolidColorBrush object.
        /// </summary>
        public Command(Command command)
        {
            _mode = command?.Mode ?? ModeWork.Pause;
            _workParameter = command?.WorkParameter ?? Parameter.I;
            AsymmetricalCurrent = command?.AsymmetricalCurrent ?? true;
            _time = command?.Time ?? 1;
            _restrictionQ = command?.RestrictionQ ?? 0.1;
            _q = command?.Q ?? _restrictionQ;
            _selectedTime = command?.SelectedTime ?? false;
            _selectedQ = command?.SelectedQ ?? false;
            _state = command?.State ?? StateCommand.Not_Executed;
            Success = command?.Success ?? true;
            _color = command?.Color ?? new SolidColorBrush(Colors.Transparent);
            ControlAttribute = command?.ControlAttribute ?? Control.Equal;
            _currentQ = command?.CurrentQ ?? 0;
            _duration = command?.Duration ?? new TimeSpan();
            // The saved selections are private, so they are read straight from the source object.
            oldSelectionQ = command != null && command.oldSelectionQ;
            oldSelectionTime = command != null && command.oldSelectionTime;
            WorkValue = command?.WorkValue ?? 0;
            ControlValue = command?.ControlValue ?? 0;
        }
        #endregion
        #region property
        /// <summary>
        /// XmlSerializer assigns through public setters, so the side effects in Mode, WorkParameter
        /// and State also run when a command is read from XML.
        /// </summary>
        [XmlElement(ElementName = "Mode", Type = typeof(ModeWork))]
        public ModeWork Mode
        {
            get => _mode;
            set
            {
                _mode = value;
                // A pause has no charge flow, so a Q selection is replaced by a time selection. A
                // pause with time selected, or with nothing selected, is left as it is.
                if (value.Equals(ModeWork.Pause) && SelectedQ)
                {
                    SelectedQ = false;
                    SelectedTime = true;
                }
            }
        }

        [XmlElement(ElementName = "WorkParameter", Type = typeof(Parameter))]
        public Parameter WorkParameter
        {
            get => _workParameter;

            set
            {
                // Setting the same parameter again leaves the values untouched, so repeated
                // assignment cannot swap them back.
                if (!WorkParameter.Equals(value))
                {
                    _workParameter = value;
                    if (WorkParameter.Equals(Parameter.U)) EnabledRestriction = true;
                    // Swaps the two values because their units trade places. For example,
                    // WorkValue 2.0 and ControlValue 14.0 become 14.0 and 2.0.
                    Change(WorkValue);
                }

                void Change(double temp)
                {
                    WorkValue = ControlValue;
                    ControlValue = temp;
                }
            }
        }

        [XmlElement(ElementName = "WorkValue", Type = typeof(double))]
        public double WorkValue
        {
            get => _workValue;
            set => _workValue = value;
        }

        [XmlIgnore]
        public string WorkValueStr => WorkValue.ToString("F2", new CultureInfo("en")) + (WorkParameter.Equals(Parameter.U) ? ActivatorViewer.Resources.Strings.V : "A"); 

        [XmlElement(ElementName = "ControlValue", Type = typeof(double))]
        public double ControlValue
        {
            get => _controlValue;
            set => _controlValue = value;
        }

        [XmlIgnore]
        public string ControlValueStr => ControlValue.ToString("F2", new CultureInfo("en")) + (WorkParameter.Equals(Parameter.U) ? "A" : ActivatorViewer.Resources.Strings.V);

        [XmlElement(ElementName = "Control", Type = typeof(Control))]
        public Control ControlAttribute { get; set; }

        [XmlElement(ElementName = "AsymmetricalCurrent", Type = typeof(bool))]
        public bool AsymmetricalCurrent { get; set; }

        [XmlElement(ElementName = "Time", Type = typeof(int))]
        public int Time
        {
            get => _time;
            set => _time = value;
        }

        [XmlElement(ElementName = "Q", Type = typeof(double))]
        public double Q
        {
            get => _q;
            set => _q = value;
        }

        [XmlElement(ElementName = "SelectedTime", Type = typeof(bool))]
        public bool SelectedTime
        {
            get => _selectedTime;
            set => _selectedTime = value;
        }

        [XmlElement(ElementName = "SelectedQ", Type = typeof(bool))]
        public bool SelectedQ
        {
            get => _selectedQ;
            set => _selectedQ = value;
        }
        public StateCommand State
        {
            get => _state;

            set
            {
                _state = value;
                // Colour groups the states: yellow while running, opaque light green for normal
                // ends (done, time or capacity reached), and light blue for stops, delta cut-off
                // and hardware errors.
                switch (State)
                {
                    case StateCommand.Not_Executed:
                        Color = new SolidColorBrush(Colors.Transparent);
                        break;
                    case StateCommand.Executed:
                        Color = new SolidColorBrush(Colors.Yellow);
                        break;
                    case StateCommand.Done:
                    case StateCommand.Time_Off:
                    case StateCommand.Cap_Off:
                        Color = new SolidColorBrush(new Color() { A = 255, R = 144, G = 238, B = 144 });
                        break;
                    case StateCommand.Stopped:
                    case StateCommand.Delta_Off:
                    case StateCommand.Hardware_Error:
                        Color = new SolidColorBrush(Colors.LightBlue);
                        break;
                }
            }
        }

        public bool Success { get; set; }

        [XmlIgnore]
        public bool EnabledRestriction
        {
            // True restores the saved flags and falls back to time when neither was saved. False
            // saves the current flags, then clears both. For example, with SelectedQ set, turning
            // it off and back on leaves SelectedQ selected again.
            set
            {
                if (value)
                {
                    SelectedTime = oldSelectionTime;
                    SelectedQ = oldSelectionQ;
                    if ((SelectedQ || SelectedTime).Equals(false))
                        SelectedTime = true;

                }
                else
                {
                    oldSelectionTime = SelectedTime;
                    oldSelectionQ = SelectedQ;
                    SelectedTime = false;
                    SelectedQ = false;
                }
            }
            // Reports true when either limit is selected.
            get => SelectedQ || SelectedTime;
        }
        [XmlIgnore]
        public SolidColorBrush Color
        {
            get => _color;

            set => _color = value;
        }

        [XmlIgnore]
        public double RestrictionQ
        {
            get => _restrictionQ;

            set
            {
                // Q is kept at or above the limit. For example, raising the limit from 0.1 to 0.5
                // while Q is 0.3 lifts Q to 0.5, while lowering the limit leaves Q unchanged.
                if (RestrictionQ.Equals(value).Equals(false))
                {
                    _restrictionQ = value;
                    if (RestrictionQ > Q)
                        Q = RestrictionQ;
                }
            }
        }

        [XmlIgnore]
        public double CurrentQ
        {
            get => _currentQ;

            set
            {
                // Stores the value only when it differs; there are no other side effects.
                if (CurrentQ.Equals(value).Equals(false))
                {
                    _currentQ = value;
                }
            }
        }

        [XmlIgnore]
        public TimeSpan Duration
        {
            get => _duration;
            set
            {
                // Stores the value only when it differs; ActivatorModel sums this value into its
                // TotalTime.
                if (Duration.Equals(value).Equals(false))
                {
                    _duration = value;
                }
            }
        }
        #endregion
    }

    [XmlRoot(ElementName = "CommandEx")]
    public class CommandEx : Command
    {
        /// <summary>
        /// A plain command carries no measurement array until one is assigned.
        /// </summary>
        public CommandEx() => Measurements = null;

        [XmlElement(ElementName = "Measurements", Type = typeof(Measurement[]))]
        public Measurement[] Measurements { get; set; }
    }

    [XmlRoot(ElementName = "Measurement")]
    public class Measurement
    {
        [XmlElement(ElementName = "Date", Type = typeof(DateTime))]
        public DateTime Date { get; set; }
        [XmlElement(ElementName = "U", Type = typeof(double))]
        public double U { get; set; }
        [XmlElement(ElementName = "I", Type = typeof(double))]
        public double I { get; set; }

        /// <summary>
        /// Stored under element "N": the command the sample belongs to.
        /// </summary>
        [XmlElement(ElementName = "N", Type = typeof(int))]
        public int NumberCommand { get; set; }

        [XmlElement(ElementName = "Q", Type = typeof(double))]
        public double Q { get; set; }

        [XmlElement(ElementName = "State", Type = typeof(StateCommand))]
        public StateCommand State { get; set; }
    }
    /// <summary>
    /// Descriptions are resource keys looked up in Resources.Strings, so the displayed names follow
    /// the UI language.
    /// </summary>
    public enum ModeWork
    {
        [LocalizableDescription("Charge", typeof(Resources.Strings))]
        Charge = 0,
        [LocalizableDescription("Discharge", typeof(Resources.Strings))]
        Discharge,
        [LocalizableDescription("Pause", typeof(Resources.Strings))]
        Pause,
    }

    public enum Parameter: int
    {
        [LocalizableDescription("I", typeof(Resources.Strings))]
        I = 0,
        [LocalizableDescription("U", typeof(Resources.Strings))]
        U
    }
    public enum StateCommand
    {
        [LocalizableDescription("Not_Executed", typeof(Resources.Strings))]
        Not_Executed,
        [LocalizableDescription("Executed", typeof(Resources.Strings))]
        Executed,
        [LocalizableDescription("Done", typeof(Resources.Strings))]
        Done,
        [LocalizableDescription("Stopped", typeof(Resources.Strings))]
        Stopped,
        [LocalizableDescription("Delta_Off", typeof(Resources.Strings))]
        Delta_Off,
        [LocalizableDescription("Time_Off", typeof(Resources.Strings))]
        Time_Off,
        [LocalizableDescription("Cap_Off", typeof(Resources.Strings))]
        Cap_Off,
        [LocalizableDescription("Hardware_Error", typeof(Resources.Strings))]
        Hardware_Error
    }

    
    /// <summary>
    /// The Description attributes give the arrow and equals symbols shown for each choice.
    /// </summary>
    public enum Control
    {
        [Description("↑")]
        Up = 0,

        [Description("=")]
        Equal,

        [Description("↓")]
        Down
    }
}
