/*
 * Maps a ControlType to its concrete control class, either to create a new control or to rebuild
 * one from an existing control and a record sequence. The first path calls a parameterless
 * constructor, or passes the requested type for the two Sintony types. The copy path casts the
 * untyped records to the class's record type and hands them, with the source control, to the
 * internal copy constructor. Both paths throw ArgumentException for a type without a case.
 */
using GarteMex.Logic.Records;
using GarteMex.Logic.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarteMex.Logic.Controls {
    public class ControlFactory : IControlFactory {

        /// <summary>
        /// Sintony and SintonyGravis share SintonyControl, which receives the requested type; every
        /// other case maps one type to one class.
        /// </summary>
        public IControl CreateControl(ControlType controlType) {
            switch(controlType) {
                case ControlType.AritechPrinter:
                    return new AritechPrinterControl();
                case ControlType.AritechPrinterFas:
                    return new AritechPrinterFasControl();
                case ControlType.GalaxyPrinter:
                    return new GalaxyControl();
                case ControlType.GalaxySia:
                    return new GalaxySiaControl();
                case ControlType.GalaxySiaQuery:
                    return new GalaxySiaQueryControl();
                case ControlType.Modbus:
                    return new ModbusControl();
                case ControlType.Polon4xxx:
                    return new Polon4xxxControl();
                case ControlType.Polon4xxxV8:
                    return new Polon4xxxV8Control();
                case ControlType.Polon4xxxTelsap:
                    return new Polon4xxxTelsapControl();
                case ControlType.Sintony:
                case ControlType.SintonyGravis:
                    return new SintonyControl(controlType);
                case ControlType.SintonyPelco:
                    return new SintonyPelcoControl();
                default:
                    // Any ControlType value without a case in this switch ends up here.
                    throw new ArgumentException(Strings.UnknownControlType);
            }
        }

        public IControl CreateControl(IControl control) {
            // A null control is passed on with an empty list, so the two-argument overload raises
            // the ArgumentNullException for control.
            return CreateControl(control, control == null ? new List<IControlRecord>() : control.Records);
        }

        /// <summary>
        /// Builds a new instance of the class that matches the control's ControlType. The base copy
        /// constructor carries over CreationDate and DeviceId and takes the given records as they
        /// are, without filling or sorting them.
        /// </summary>
        public IControl CreateControl(IControl control, IEnumerable<IControlRecord> records) {
            if(control == null)
                throw new ArgumentNullException("control");
            if(records == null)
                throw new ArgumentNullException("records");

            IControl newControl;
            switch(control.ControlType) {
                case ControlType.AritechPrinter:
                    // Cast is lazy, so a record of the wrong type raises InvalidCastException only
                    // when the constructor copies the sequence into its list.
                    newControl = new AritechPrinterControl(control, records.Cast<AritechPrinterRecord>());
                    break;
                case ControlType.AritechPrinterFas:
                    newControl = new AritechPrinterFasControl(control, records.Cast<AritechPrinterFasRecord>());
                    break;
                case ControlType.GalaxySia:
                    // GalaxySia and GalaxySiaQuery both expect GalaxySiaRecord.
                    newControl = new GalaxySiaControl(control, records.Cast<GalaxySiaRecord>());
                    break;
                case ControlType.GalaxySiaQuery:
                    newControl = new GalaxySiaQueryControl(control, records.Cast<GalaxySiaRecord>());
                    break;
                case ControlType.GalaxyPrinter:
                    newControl = new GalaxyControl(control, records.Cast<GalaxyRecord>());
                    break;
                case ControlType.Modbus:
                    newControl = new ModbusControl(control, records.Cast<ModbusRecord>());
                    break;
                case ControlType.Polon4xxx:
                    // Polon4xxx and Polon4xxxV8 both take Polon4xxxRecord, while Telsap has its
                    // own record type.
                    newControl = new Polon4xxxControl(control, records.Cast<Polon4xxxRecord>());
                    break;
                case ControlType.Polon4xxxV8:
                    newControl = new Polon4xxxV8Control(control, records.Cast<Polon4xxxRecord>());
                    break;
                case ControlType.Polon4xxxTelsap:
                    newControl = new Polon4xxxTelsapControl(control, records.Cast<Polon4xxxTelsapRecord>());
                    break;
                case ControlType.Sintony:
                case ControlType.SintonyGravis:
                    // Both Sintony types produce a SintonyControl, which keeps the copied type.
                    newControl = new SintonyControl(control, records.Cast<SintonyRecord>());
                    break;
                case ControlType.SintonyPelco:
                    newControl = new SintonyPelcoControl(control, records.Cast<SintonyPelcoRecord>());
                    break;
                default:
                    throw new ArgumentException(Strings.UnknownControlType);
            }

            return newControl;
        }
    }
}
