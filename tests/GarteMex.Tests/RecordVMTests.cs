/*
 * Tests record view models through reflection alone. The record type comes from the first
 * parameter of the VM's first constructor, and MakeRecord fills its Function and whichever of
 * Central, Number and SubNumber it has from a dotted address. The Increment theory runs one step
 * from each Steps row and compares the dotted address read back by Address. The Clone test fills
 * every field, including each ControlRecordParam, and compares XmlSerializer output before and
 * after changing the clone. A separate fact checks how EnterControllerPinVM turns its Pin text
 * into bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using GarteMex.Logic.Processors;
using GarteMex.Logic.Records;
using GarteMex.ViewModels;
using GarteMex.ViewModels.Controls;
using Xunit;

namespace GarteMex.Tests
{
    /// <summary>
    /// What Duplicate (Clone, then Increment), Insert, Cut and Delete rest on. Reset is not run
    /// here: every Reset, and Sintony's Increment when it moves, goes through
    /// ControlRecordVM.OnPropertyChanged, which needs WPF's Dispatcher (WindowsBase).
    /// </summary>
    public class RecordVMTests
    {
        /// <summary>
        /// Order matters: the dotted address holds one part per property the record type has, taken
        /// in this order, and properties a type lacks are dropped.
        /// </summary>
        private static readonly string[] addressParts = { "Central", "Number", "SubNumber" };

        /// <summary>
        /// Each family's steps as "Central.Number.SubNumber", with the fields its record has.
        /// </summary>
        public static TheoryData<Type, object, string, string> Steps()
        {
            // The processors' maxima, used by the rows where an address at a limit must wrap or
            // stay.
            ushort line = AritechPrinterProcessor.LineNr, zone = AritechPrinterProcessor.ZoneNr;
            ushort input = Polon4xxxProcessor.InputNr, ctrl = Polon4xxxProcessor.CtrlLineNr, relay = Polon4xxxProcessor.RelayOutputNr;
            // A row gives the VM type, a Function, the start address and the address after one
            // Increment. For example, Galaxy Line "1.1" becomes "2.1"; at LineNr it wraps to
            // "1.2"; at LineNr.GroupNr it stays.
            return new TheoryData<Type, object, string, string>
            {
                { typeof(AritechPrinterRecordVM), AritechPrinterFunction.Line, "1", "2" },
                { typeof(AritechPrinterRecordVM), AritechPrinterFunction.Line, $"{line}", $"{line}" },
                { typeof(AritechPrinterRecordVM), AritechPrinterFunction.Zone, $"{zone}", $"{zone}" },
                { typeof(AritechPrinterRecordVM), AritechPrinterFunction.None, "1", "1" },

                { typeof(AritechPrinterFasRecordVM), AritechPrinterFasFunction.TechInput, "1.1.1", "1.1.2" },
                { typeof(AritechPrinterFasRecordVM), AritechPrinterFasFunction.TechOutput, $"1.1.{ctrl}", "1.2.1" },
                { typeof(AritechPrinterFasRecordVM), AritechPrinterFasFunction.AlarmInput, $"1.{input}.1", "2.1.1" },
                { typeof(AritechPrinterFasRecordVM), AritechPrinterFasFunction.None, "1.1.1", "2.1.1" },
                { typeof(AritechPrinterFasRecordVM), AritechPrinterFasFunction.AlarmInput, $"16.{input}.1", $"16.{input}.1" },

                { typeof(GalaxyRecordVM), GalaxyFunction.Line, "1.1", "2.1" },
                { typeof(GalaxyRecordVM), GalaxyFunction.Line, $"{GalaxyProcessor.LineNr}.1", "1.2" },
                { typeof(GalaxyRecordVM), GalaxyFunction.Line, $"{GalaxyProcessor.LineNr}.{GalaxyProcessor.GroupNr}", $"{GalaxyProcessor.LineNr}.{GalaxyProcessor.GroupNr}" },
                { typeof(GalaxyRecordVM), GalaxyFunction.Max, $"{GalaxyProcessor.MaxNr}.1", $"{GalaxyProcessor.MaxNr}.1" },
                { typeof(GalaxyRecordVM), GalaxyFunction.None, "1.1", "1.1" },

                { typeof(GalaxySiaRecordVM), GalaxySiaFunction.Line, "1.1", "2.1" },
                { typeof(GalaxySiaRecordVM), GalaxySiaFunction.Output, $"{GalaxySiaProcessor.OutputCount}.1", $"{GalaxySiaProcessor.OutputCount}.1" },
                { typeof(GalaxySiaRecordVM), GalaxySiaFunction.None, "1.1", "1.1" },

                { typeof(ModbusRecordVM), null, "", "" },

                { typeof(Polon4xxxRecordVM), Polon4xxxFunction.TechInput, "1.1.1", "1.1.2" },
                { typeof(Polon4xxxRecordVM), Polon4xxxFunction.TechInputAlarm, $"1.1.{ctrl}", "1.2.1" },
                { typeof(Polon4xxxRecordVM), Polon4xxxFunction.RelayOutput, $"1.{relay}.1", "2.1.1" },
                { typeof(Polon4xxxRecordVM), Polon4xxxFunction.None, "1.1.1", "2.1.1" },
                { typeof(Polon4xxxRecordVM), Polon4xxxFunction.CtrlLine, $"16.{ctrl}.1", $"16.{ctrl}.1" },

                { typeof(Polon4xxxTelsapRecordVM), Polon4xxxTelsapFunction.AlarmInput, "1.1.1", "1.2.1" },
                { typeof(Polon4xxxTelsapRecordVM), Polon4xxxTelsapFunction.AlarmInput, $"1.{input}.1", "2.1.1" },
                { typeof(Polon4xxxTelsapRecordVM), Polon4xxxTelsapFunction.None, "16.1.1", "16.1.1" },

                // Only the steps that stay put: a moving Sintony step sets Number, which needs WPF.
                { typeof(SintonyRecordVM), SintonyFunction.SubPartition, "16.8", "16.8" },
                { typeof(SintonyRecordVM), SintonyFunction.System, "1.1", "1.1" },

                { typeof(SintonyPelcoRecordVM), SintonyPelcoFunction.Input, "1", "2" },
                { typeof(SintonyPelcoRecordVM), SintonyPelcoFunction.Input, $"{SintonyPelcoProcessor.InputCount}", $"{SintonyPelcoProcessor.InputCount}" },
            };
        }

        /// <summary>
        /// Each row makes a new record and VM, so the steps do not depend on each other.
        /// </summary>
        [Theory]
        [MemberData(nameof(Steps))]
        public void IncrementStepsToTheNextAddressWrappingAndStoppingAtTheMaxima(Type vmType, object function, string address, string expected)
        {
            var record = MakeRecord(vmType, function, address);

            MakeVM(vmType, record).Increment();

            Assert.Equal(expected, Address(record));
        }

        [Theory]
        [InlineData(typeof(AritechPrinterRecordVM))]
        [InlineData(typeof(AritechPrinterFasRecordVM))]
        [InlineData(typeof(GalaxyRecordVM))]
        [InlineData(typeof(GalaxySiaRecordVM))]
        [InlineData(typeof(ModbusRecordVM))]
        [InlineData(typeof(Polon4xxxRecordVM))]
        [InlineData(typeof(Polon4xxxTelsapRecordVM))]
        [InlineData(typeof(SintonyRecordVM))]
        [InlineData(typeof(SintonyPelcoRecordVM))]
        public void CloneCopiesTheWholeRecordApartFromTheOriginal(Type vmType)
        {
            // Only a record is made; the address parts get no Function, since Clone is checked on
            // stored values, not on stepping.
            var record = (ControlRecord)Activator.CreateInstance(RecordType(vmType));
            record.LedNr = 7;
            record.Description = "door";
            // Convert.ChangeType turns 3 into each property's own numeric type, so the same value
            // fits every family.
            foreach (var prop in AddressProps(record.GetType()))
                prop.SetValue(record, Convert.ChangeType(3, prop.PropertyType));
            // Setting each parameter away from its default makes a clone that drops or resets a
            // parameter show up as a different XML text.
            foreach (var param in Params(record))
                param.LedState = LedState.OneHz;
            var xml = Xml(record);

            var clone = MakeVM(vmType, record).Clone();
            var copy = (ControlRecord)clone.ControlRecord;
            // Clone must return the same VM type, not the base ControlRecordVM.
            Assert.IsType(vmType, clone);
            Assert.Equal(xml, Xml(copy));

            // Changing the copy's description and its parameters' Buzzer, then finding the
            // original's XML unchanged, shows the copy shares no parameter objects with it.
            copy.Description = "window";
            foreach (var param in Params(copy))
                param.Buzzer = true;
            Assert.Equal(xml, Xml(record));
        }

        [Fact]
        public void ControllerPinIsOneBytePerHexDigitOfThePin()
        {
            // Each character of the pin becomes one byte holding its hex digit value: "543210"
            // gives 5, 4, 3, 2, 1, 0.
            var vm = new EnterControllerPinVM { Pin = "543210" };
            Assert.Equal(new byte[] { 5, 4, 3, 2, 1, 0 }, vm.ControllerPin);

            vm.Pin = "A9";
            // Hex letters count too: "A9" gives 10, 9.
            Assert.Equal(new byte[] { 10, 9 }, vm.ControllerPin);
        }

        #region Helpers

        /// <summary>
        /// As DashboardVM does: the record VM is made by reflection over one record.
        /// </summary>
        private static ControlRecordVM MakeVM(Type vmType, ControlRecord record) =>
            (ControlRecordVM)Activator.CreateInstance(vmType, record);

        /// <summary>
        /// The address string must have at least as many dotted parts as the record has address
        /// properties, or values[i] is out of range; "1.1.2" on a three-part record sets Central 1,
        /// Number 1, SubNumber 2.
        /// </summary>
        private static ControlRecord MakeRecord(Type vmType, object function, string address)
        {
            var recordType = RecordType(vmType);
            var record = (ControlRecord)Activator.CreateInstance(recordType);
            // A null Function, as in the ModbusRecordVM row, leaves the record's default in place.
            if (function != null)
                recordType.GetProperty("Function").SetValue(record, function);
            var values = address.Split('.');
            var props = AddressProps(recordType);
            for (int i = 0; i < props.Length; i++)
                props[i].SetValue(record, Convert.ChangeType(values[i], props[i].PropertyType));
            return record;
        }

        /// <summary>
        /// Relies on the VM's first constructor taking the record as its first parameter, the same
        /// constructor MakeVM calls.
        /// </summary>
        private static Type RecordType(Type vmType) =>
            vmType.GetConstructors()[0].GetParameters()[0].ParameterType;

        /// <summary>
        /// Keeps the addressParts order, so Address and MakeRecord read and write the parts in the
        /// same sequence.
        /// </summary>
        private static PropertyInfo[] AddressProps(Type recordType) =>
            addressParts.Select(recordType.GetProperty).Where(p => p != null).ToArray();

        private static string Address(ControlRecord record) =>
            string.Join(".", AddressProps(record.GetType()).Select(p => p.GetValue(record)));

        /// <summary>
        /// Only properties whose declared type is exactly ControlRecordParam are collected.
        /// </summary>
        private static ControlRecordParam[] Params(ControlRecord record) => record.GetType().GetProperties()
            .Where(p => p.PropertyType == typeof(ControlRecordParam))
            .Select(p => (ControlRecordParam)p.GetValue(record))
            .ToArray();

        /// <summary>
        /// Serializing through the base type ControlRecord gives one text form for comparing the
        /// original and the copy in any family.
        /// </summary>
        private static string Xml(ControlRecord record)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(ControlRecord)).Serialize(writer, record);
            return writer.ToString();
        }
        #endregion
    }
}
