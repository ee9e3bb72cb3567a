/*
 * Adapts an AritechPrinterFasRecord for editing, exposing its fields as properties whose meaning,
 * editability, labels and number lists all depend on the selected Function. The record packs loop
 * and element into one Number value. SubNumber holds the number for the technical functions, and
 * Number holds it directly for the motherboard ones. Changing Function resets the addressing
 * fields and all three parameters, then announces every dependent property. Increment steps the
 * address in the order SubNumber, Number, Central, with upper limits per function taken from
 * Polon4xxxProcessor.
 */
using GarteMex.Logic.Records;
using GarteMex.Properties;
using System;
using GarteMex.Logic.Processors;

namespace GarteMex.ViewModels.Controls
{
    public class AritechPrinterFasRecordVM : ControlRecordVM<AritechPrinterFasRecord>
    {
        #region Properties declaration

        /// <summary>
        /// Static lists like this are built once per type from Polon4xxxProcessor limits and shared
        /// by every instance, and the public getter returns that same array on each read.
        /// </summary>
        private static readonly ushort[] ledNrRng = GetRange(Polon4xxxProcessor.LedNr);
        public static ushort[] LedNrRange => ledNrRng;

        /// <summary>
        /// The four functions offered for selection, in this order.
        /// </summary>
        private static readonly Array funcRng = new[]
        {
            AritechPrinterFasFunction.None,
            AritechPrinterFasFunction.AlarmInput,
            AritechPrinterFasFunction.TechInput,
            AritechPrinterFasFunction.TechOutput,
        };
        public static Array FunctionRange => funcRng;

        
        private static readonly byte[] centralRng = GetRange(Polon4xxxProcessor.CentralNr);
        public static byte[] CentralRange => centralRng;

        private static readonly ushort[] loopRng = GetRange(Polon4xxxProcessor.LoopNr);
        public static ushort[] LoopRange => loopRng;

        private static readonly ushort[] elemRng = GetRange(Polon4xxxProcessor.ElementNr);
        public static ushort[] ElementRange => elemRng;

        /// <summary>
        /// Relay outputs serve MotherboardOutput. Control lines serve MotherboardInput and also the
        /// two technical functions, whose Number maps to SubNumber and whose SubNumber Increment
        /// caps at CtrlLineNr.
        /// </summary>
        private static readonly ushort[] moboOutputRng = GetRange(Polon4xxxProcessor.RelayOutputNr);
        private static readonly ushort[] moboInputRng = GetRange(Polon4xxxProcessor.CtrlLineNr);
        /// <summary>
        /// Chosen on each read from the current Function. Any other function gets a one-element
        /// list holding 1, matching the fixed 1 that the Number getter returns for it.
        /// </summary>
        public ushort[] NumberRange
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFasFunction.TechOutput:
                    case AritechPrinterFasFunction.TechInput:
                    case AritechPrinterFasFunction.MotherboardInput:
                        return moboInputRng;
                    case AritechPrinterFasFunction.MotherboardOutput:
                        return moboOutputRng;
                    default:
                        return new ushort[] { 1 };
                }
            }
        }

        #endregion

        #region Control Record properties

        /// <summary>
        /// Setting the same value returns early, so nothing is reset or announced on a repeated
        /// selection.
        /// </summary>
        public AritechPrinterFasFunction Function
        {
            get => record.Function;
            set
            {
                if (record.Function == value) return;
                record.Function = value;

                // Reset record properties
                record.Number = record.SubNumber = record.Central = 1;
                // New parameter objects drop the LED and buzzer settings of the previous function.
                // With Number at 1, the address decodes to loop 1, element 1 on central 1.
                record.Param0 = new ControlRecordParam();
                record.Param1 = new ControlRecordParam();
                record.Param2 = new ControlRecordParam();

                // The value, editability, label or list of every property announced here depends
                // on Function or on the fields just reset. NumberRange is announced last.
                OnPropertyChanged(nameof(Function));
                OnPropertyChanged(nameof(Central), false);
                OnPropertyChanged(nameof(Loop), false);
                OnPropertyChanged(nameof(Element), false);
                OnPropertyChanged(nameof(Number), false);
                OnPropertyChanged(nameof(CentralReadOnly), false);
                OnPropertyChanged(nameof(LoopReadOnly), false);
                OnPropertyChanged(nameof(ElementReadOnly), false);
                OnPropertyChanged(nameof(NumberReadOnly), false);

                OnPropertyChanged(nameof(LedState0), false);
                OnPropertyChanged(nameof(Buzzer0), false);
                OnPropertyChanged(nameof(LedState1), false);
                OnPropertyChanged(nameof(Buzzer1), false);
                OnPropertyChanged(nameof(LedState2), false);
                OnPropertyChanged(nameof(Buzzer2), false);

                OnPropertyChanged(nameof(Param0Label), false);
                OnPropertyChanged(nameof(Param1Label), false);
                OnPropertyChanged(nameof(Param2Label), false);

                OnPropertyChanged(nameof(Param0ReadOnly), false);
                OnPropertyChanged(nameof(Param1ReadOnly), false);
                OnPropertyChanged(nameof(Param2ReadOnly), false);
                OnPropertyChanged(nameof(NumberRange), false);
            }
        }

        /// <summary>
        /// TAS center number from 1 to 16
        /// </summary>
        public byte Central
        {
            get => record.Central;
            set
            {
                record.Central = value;
                OnPropertyChanged(nameof(Central));
            }
        }

        /// <summary>
        /// Central is editable for the five listed functions; None and any other value make it
        /// read-only.
        /// </summary>
        public bool CentralReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                    case AritechPrinterFasFunction.TechInput:
                    case AritechPrinterFasFunction.TechOutput:
                    case AritechPrinterFasFunction.MotherboardInput:
                    case AritechPrinterFasFunction.MotherboardOutput:
                        return false;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// record.Number packs loop and element as (loop - 1) * ElementNr + element, both 1-based,
        /// and the getter recovers the loop by integer division. For example, loop 2 with element 1
        /// is stored as ElementNr + 1, and ElementNr / ElementNr + 1 gives 2.
        /// </summary>
        public ushort Loop
        {
            get => (ushort)((record.Number - 1) / Polon4xxxProcessor.ElementNr + 1);
            set
            {
                // Keeps the current element by taking (Number - 1) % ElementNr, then rebuilds the
                // packed value around the new loop.
                record.Number = (ushort)((value - 1) * Polon4xxxProcessor.ElementNr
                                          + (record.Number - 1) % Polon4xxxProcessor.ElementNr + 1);
                OnPropertyChanged(nameof(Loop));
            }
        }

        /// <summary>
        /// Loop and element are editable only for the alarm and technical functions. For the
        /// motherboard functions, record.Number is read as a plain number instead.
        /// </summary>
        public bool LoopReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                    case AritechPrinterFasFunction.TechInput:
                    case AritechPrinterFasFunction.TechOutput:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public ushort Element
        {
            // This is the remainder of the packed value, shifted back to 1-based: a stored
            // ElementNr + 1 gives element 1.
            get => (ushort)((record.Number - 1) % Polon4xxxProcessor.ElementNr + 1);
            set
            {
                // Keeps the loop by flooring (Number - 1) to a multiple of ElementNr, then adds
                // the new 1-based element, so loop 2 with element 5 stores ElementNr + 5.
                record.Number = (ushort)((record.Number - 1) / Polon4xxxProcessor.ElementNr
                                          * Polon4xxxProcessor.ElementNr + value);
                OnPropertyChanged(nameof(Element));
            }
        }

        public bool ElementReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                    case AritechPrinterFasFunction.TechInput:
                    case AritechPrinterFasFunction.TechOutput:
                        return false;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// The shown Number reads a different record field per function. The technical functions
        /// use SubNumber, because their record.Number already holds loop and element. The
        /// motherboard functions use the whole record.Number, and every other function reads a
        /// fixed 1.
        /// </summary>
        public ushort Number
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFasFunction.TechInput:
                    case AritechPrinterFasFunction.TechOutput:
                        return record.SubNumber;
                    case AritechPrinterFasFunction.MotherboardOutput:
                    case AritechPrinterFasFunction.MotherboardInput:
                        return record.Number;
                    default:
                        return 1;
                }
            }
            set
            {
                // For functions not listed here nothing is stored, but the change is still
                // announced.
                switch (Function)
                {
                    case AritechPrinterFasFunction.TechInput:
                    case AritechPrinterFasFunction.TechOutput:
                        record.SubNumber = value;
                        break;
                    case AritechPrinterFasFunction.MotherboardOutput:
                    case AritechPrinterFasFunction.MotherboardInput:
                        record.Number = value;
                        break;
                }

                OnPropertyChanged(nameof(Number));
            }
        }

        public bool NumberReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFasFunction.TechInput:
                    case AritechPrinterFasFunction.TechOutput:
                    case AritechPrinterFasFunction.MotherboardOutput:
                    case AritechPrinterFasFunction.MotherboardInput:
                        return false;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Each LED and buzzer pair writes into its parameter object. The Function setter replaces
        /// these objects, so settings do not carry over to another function.
        /// </summary>
        public LedState LedState0
        {
            get => record.Param0.LedState;
            set
            {
                record.Param0.LedState = value;
                OnPropertyChanged(nameof(LedState0));
            }
        }

        public bool Buzzer0
        {
            get => record.Param0.Buzzer;
            set
            {
                record.Param0.Buzzer = value;
                OnPropertyChanged(nameof(Buzzer0));
            }
        }

        /// <summary>
        /// The first two parameters are editable only for AlarmInput, the one function that gives
        /// them labels.
        /// </summary>
        public bool Param0ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public LedState LedState1
        {
            get => record.Param1.LedState;
            set
            {
                record.Param1.LedState = value;
                OnPropertyChanged(nameof(LedState1));
            }
        }

        public bool Buzzer1
        {
            get => record.Param1.Buzzer;
            set
            {
                record.Param1.Buzzer = value;
                OnPropertyChanged(nameof(Buzzer1));
            }
        }

        public bool Param1ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public LedState LedState2
        {
            get => record.Param2.LedState;
            set
            {
                record.Param2.LedState = value;
                OnPropertyChanged(nameof(LedState2));
            }
        }

        public bool Buzzer2
        {
            get => record.Param2.Buzzer;
            set
            {
                record.Param2.Buzzer = value;
                OnPropertyChanged(nameof(Buzzer2));
            }
        }

        /// <summary>
        /// The third parameter is editable for every listed function, and for each of them
        /// Param2Label returns a resource label.
        /// </summary>
        public bool Param2ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                    case AritechPrinterFasFunction.TechInput:
                    case AritechPrinterFasFunction.TechOutput:
                    case AritechPrinterFasFunction.MotherboardInput:
                    case AritechPrinterFasFunction.MotherboardOutput:
                        return false;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Functions without a meaning for this parameter get PARAM_EMPTY_STR, as in the other
        /// labels.
        /// </summary>
        public string Param0Label
        {
            get
            {
                switch (record.Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                        return Resources.Fire;
                    default:
                        return PARAM_EMPTY_STR;
                }
            }
        }

        public string Param1Label
        {
            get
            {
                switch (record.Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                        return Resources.Prealarm;
                    default:
                        return PARAM_EMPTY_STR;
                }
            }
        }

        /// <summary>
        /// Param2 is the only parameter labelled for the technical and motherboard functions.
        /// </summary>
        public string Param2Label
        {
            get
            {
                switch (record.Function)
                {
                    case AritechPrinterFasFunction.AlarmInput:
                        return Resources.Failure;
                    case AritechPrinterFasFunction.MotherboardInput:
                        return Resources.Activation;
                    case AritechPrinterFasFunction.MotherboardOutput:
                        return Resources.Relay;
                    case AritechPrinterFasFunction.TechInput:
                    case AritechPrinterFasFunction.TechOutput:
                        return Resources.InputState;
                    default:
                        return PARAM_EMPTY_STR;
                }
            }
        }

        #endregion

        public AritechPrinterFasRecordVM(AritechPrinterFasRecord record) : base(record) { }

        /// <summary>
        /// Limits depend on the function. AlarmInput and the technical functions cap Number at
        /// InputNr, and only the technical ones also let SubNumber run up to CtrlLineNr. The
        /// motherboard functions cap Number at their relay or control-line count. Once every field
        /// is at its cap, the record is left unchanged. For None both caps stay 1, so only Central
        /// advances.
        /// </summary>
        public override void Increment()
        {
            var maxNumber = (ushort)1;
            var maxSubNumber = (ushort)1;

            switch (record.Function)
            {
                case AritechPrinterFasFunction.AlarmInput:
                    maxNumber = Polon4xxxProcessor.InputNr;
                    break;
                case AritechPrinterFasFunction.TechInput:
                case AritechPrinterFasFunction.TechOutput:
                    maxNumber = Polon4xxxProcessor.InputNr;
                    maxSubNumber = Polon4xxxProcessor.CtrlLineNr;
                    break;
                case AritechPrinterFasFunction.MotherboardOutput:
                    maxNumber = Polon4xxxProcessor.RelayOutputNr;
                    break;
                case AritechPrinterFasFunction.MotherboardInput:
                    maxNumber = Polon4xxxProcessor.CtrlLineNr;
                    break;
            }

            // Example: TechInput with SubNumber at CtrlLineNr and Number 3 moves to Number 4 and
            // SubNumber 1. At Number InputNr it moves to the next central instead.
            if (record.SubNumber < maxSubNumber)
                record.SubNumber++;
            else if (record.Number < maxNumber) 
            {
                record.Number++;
                record.SubNumber = 1;
            }
            else if (record.Central < Polon4xxxProcessor.CentralNr) 
            {
                record.Central++;
                record.Number = record.SubNumber = 1;
            }
        }

        /// <summary>
        /// Function is set after base.Reset. Its setter skips the field resets and notifications
        /// when Function is already None.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Function = AritechPrinterFasFunction.None;
        }

        /// <summary>
        /// Casts the record's Clone result back to AritechPrinterFasRecord and wraps it in a new
        /// view model.
        /// </summary>
        public override ControlRecordVM Clone()
        {
            var record = (AritechPrinterFasRecord)this.record.Clone();
            return new AritechPrinterFasRecordVM(record);
        }
    }
}
