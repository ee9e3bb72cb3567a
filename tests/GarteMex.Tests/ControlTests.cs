/*
 * Checks that a control made for each ControlType holds the expected record class and LED numbers,
 * and that saving and opening keep it. The round trip starts with a control from CreateEdited,
 * which sets DeviceId 7 and edits some records by LED number through Edit and P. It rebuilds that
 * control with ControlFactory, writes it as a ControlXmlWrapper to a temporary file with Xt's
 * Serializer, reads the wrapper back and hands it to ControlFactory again. The records of the two
 * controls are then compared as the text RecordsXml gives for each. Further tests check that XML
 * with another root fails to open and that Galaxy records compare by value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using GarteMex.Logic.Controls;
using GarteMex.Logic.Controls.Helpers;
using GarteMex.Logic.Records;
using Xt;
using Xunit;

namespace GarteMex.Tests
{
    /// <summary>
    /// New, save and open, joined as MainVM joins them: ControlFactory, ControlXmlWrapper and Xt's
    /// Serializer.
    /// </summary>
    public class ControlTests
    {
        /// <summary>
        /// Theory data carries type names: xunit cannot serialize a value of a GarteMex type here,
        /// since reading that assembly's attributes needs WPF, and drops such rows unseen.
        /// </summary>
        public static TheoryData<string> AllTypes => new TheoryData<string>(Enum.GetNames<ControlType>());

        /// <summary>
        /// Each row gives an enum name, the short class name every record must have and the LED
        /// count. Several types share a record class: GalaxySiaQuery shares GalaxySia's,
        /// Polon4xxxV8 shares Polon4xxx's and SintonyGravis shares Sintony's. SintonyPelco is the
        /// only row with 256 LEDs.
        /// </summary>
        [Theory]
        [InlineData(nameof(ControlType.AritechPrinter), nameof(AritechPrinterRecord), 128)]
        [InlineData(nameof(ControlType.AritechPrinterFas), nameof(AritechPrinterFasRecord), 128)]
        [InlineData(nameof(ControlType.GalaxyPrinter), nameof(GalaxyRecord), 128)]
        [InlineData(nameof(ControlType.GalaxySia), nameof(GalaxySiaRecord), 128)]
        [InlineData(nameof(ControlType.GalaxySiaQuery), nameof(GalaxySiaRecord), 128)]
        [InlineData(nameof(ControlType.Modbus), nameof(ModbusRecord), 128)]
        [InlineData(nameof(ControlType.Polon4xxx), nameof(Polon4xxxRecord), 128)]
        [InlineData(nameof(ControlType.Polon4xxxTelsap), nameof(Polon4xxxTelsapRecord), 128)]
        [InlineData(nameof(ControlType.Polon4xxxV8), nameof(Polon4xxxRecord), 128)]
        [InlineData(nameof(ControlType.Sintony), nameof(SintonyRecord), 128)]
        [InlineData(nameof(ControlType.SintonyPelco), nameof(SintonyPelcoRecord), 256)]
        [InlineData(nameof(ControlType.SintonyGravis), nameof(SintonyRecord), 128)]
        public void NewControlHasItsTypeAndOneRecordPerLed(string typeName, string recordTypeName, int ledCount)
        {
            var type = Enum.Parse<ControlType>(typeName);
            var control = new ControlFactory().CreateControl(type);

            Assert.Equal(type, control.ControlType);
            // GetType().Name is the exact runtime class, so a record of a subclass with another
            // name fails even though it would be assignable.
            Assert.All(control.Records, r => Assert.Equal(recordTypeName, r.GetType().Name));
            // The sequence must be 1, 2, …, ledCount in that order. For example, 128 records
            // numbered 1 to 128 pass, while a missing, doubled or reordered LED number, or a 129th
            // record, fails.
            Assert.Equal(Enumerable.Range(1, ledCount), control.Records.Select(r => (int)r.LedNr));
        }

        [Theory]
        [MemberData(nameof(AllTypes))]
        public void SavedControlOpensWithItsTypeDeviceIdAndRecords(string typeName)
        {
            var type = Enum.Parse<ControlType>(typeName);
            var factory = new ControlFactory();
            var control = CreateEdited(type);
            // Set here rather than in CreateEdited, so every type carries one changed text field
            // through the round trip, including Modbus, which CreateEdited leaves unedited.
            control.Records.First().Description = "Door 1";
            // MainVM.Save rebuilds the control from the grid's records before it writes the file.
            control = factory.CreateControl(control, control.Records);
            // GetTempFileName already creates the empty file, and the finally block deletes it
            // whether the assertions pass or throw.
            var path = Path.GetTempFileName();
            try
            {
                new Serializer().SerializeToXml(path, new ControlXmlWrapper(control));
                // The file is read back as a ControlXmlWrapper, and ControlFactory builds the
                // control from it, reversing the two steps above.
                var opened = factory.CreateControl(new Serializer().DeserializeFromXml<ControlXmlWrapper>(path));

                Assert.Equal(type, opened.ControlType);
                Assert.Equal(control.DeviceId, opened.DeviceId);
                // The comparison is against the rebuilt control rather than the CreateEdited one,
                // so it covers exactly what was written. Comparing serialized text also catches a
                // change in record order.
                Assert.Equal(RecordsXml(control), RecordsXml(opened));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void OpeningAFileThatIsNotAControlFails()
        {
            var path = Path.GetTempFileName();
            try
            {
                // The XML carries a ControlType element, but its root is Settings and not the
                // wrapper's element. The test requires opening it to throw
                // InvalidOperationException rather than return a wrapper.
                File.WriteAllText(path, "<Settings><ControlType>Sintony</ControlType></Settings>");

                Assert.Throws<InvalidOperationException>(() => new Serializer().DeserializeFromXml<ControlXmlWrapper>(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Records compare by type and every field, as the other record types do.
        /// </summary>
        [Fact]
        public void GalaxyRecordsDifferingInAFieldOrTheTypeAreNotEqual()
        {
            var galaxy = new GalaxyRecord { LedNr = 1 };
            var galaxyEdited = (GalaxyRecord)galaxy.Clone();
            // For this to differ, Clone must give the copy its own Param2 object, and Equals must
            // look inside it. If the clone shared the original's Param2, both records would change
            // and the NotEqual below would fail.
            galaxyEdited.Param2.Buzzer = true;
            var sia = new GalaxySiaRecord { LedNr = 1 };
            var siaEdited = (GalaxySiaRecord)sia.Clone();
            siaEdited.Function = GalaxySiaFunction.Output;

            // A record must equal its own clone, so Equals compares by value, not by reference.
            Assert.Equal(galaxy, galaxy.Clone());
            Assert.NotEqual(galaxy, galaxyEdited);
            Assert.NotEqual(sia, siaEdited);
            // Both records keep LedNr 1 and their other defaults, so only the runtime type
            // separates them. The explicit type argument makes the assertion take both as
            // ControlRecord.
            Assert.NotEqual<ControlRecord>(galaxy, sia);
        }

        /// <summary>
        /// Every field of every record, so record types without a value Equals compare too.
        /// </summary>
        internal static string RecordsXml(IControl control)
        {
            var writer = new StringWriter();
            // Cast throws InvalidCastException for a record that is not a ControlRecord. The
            // serialized list keeps record order, so two controls give the same text only when
            // their records match field by field and in the same order.
            new XmlSerializer(typeof(List<ControlRecord>)).Serialize(writer, control.Records.Cast<ControlRecord>().ToList());
            return writer.ToString();
        }

        /// <summary>
        /// A new control of the type with one edited record for each function its image holds, each
        /// within the fields and ranges that image stores. A field an image has no room for keeps
        /// the value its reader gives back (SubNumber 0 on Polon4xxx non-tech and Telsap records,
        /// Number 0 on Sintony System); Polon4xxx has no room to tell TechInputAlarm from
        /// TechInput.
        /// </summary>
        internal static IControl CreateEdited(ControlType type)
        {
            var control = new ControlFactory().CreateControl(type);
            // A chosen id, so the round trip's DeviceId assertion compares a value set here rather
            // than whatever the factory starts with.
            control.DeviceId = 7;
            // Types without a case here, such as Modbus, keep the factory's records untouched. For
            // them the round trip rests on DeviceId and on the Description its caller sets.
            switch (type)
            {
                case ControlType.AritechPrinter:
                    // LED 1 and LED 128, the first and last of the 128 records, are edited, so
                    // both ends of the list are checked.
                    Edit<AritechPrinterRecord>(control, 1, r => { r.Function = AritechPrinterFunction.Zone; r.Number = 16; r.Param0 = P(LedState.NegStatic, true); });
                    Edit<AritechPrinterRecord>(control, 128, r => { r.Function = AritechPrinterFunction.Line; r.Number = 256; r.Param0 = P(LedState.OneHz, true); r.Param1 = P(LedState.FiveHz); r.Param2 = P(LedState.Static, true); });
                    break;
                case ControlType.AritechPrinterFas:
                    // 0x4000 is 16384, the same Number the Polon4xxxV8 records use below.
                    Edit<AritechPrinterFasRecord>(control, 1, r => { r.Function = AritechPrinterFasFunction.AlarmInput; r.Central = 32; r.Number = 0x4000; r.Param0 = P(LedState.Static, true); r.Param1 = P(LedState.NegStatic, true); });
                    Edit<AritechPrinterFasRecord>(control, 2, r => { r.Function = AritechPrinterFasFunction.TechInput; r.SubNumber = 8; r.Param2 = P(LedState.OneHz, true); });
                    Edit<AritechPrinterFasRecord>(control, 3, r => { r.Function = AritechPrinterFasFunction.TechOutput; r.Number = 2; r.SubNumber = 3; r.Param0 = P(LedState.Static); });
                    Edit<AritechPrinterFasRecord>(control, 127, r => { r.Function = AritechPrinterFasFunction.MotherboardInput; r.Number = 0x4000; r.Param2 = P(LedState.NegStatic, true); });
                    Edit<AritechPrinterFasRecord>(control, 128, r => { r.Function = AritechPrinterFasFunction.MotherboardOutput; r.Number = 5; r.Param0 = P(LedState.FiveHz, true); });
                    break;
                case ControlType.GalaxyPrinter:
                    Edit<GalaxyRecord>(control, 1, r => { r.Function = GalaxyFunction.Line; r.Number = 512; r.SubNumber = 32; r.Param0 = P(LedState.NegStatic, true); r.Param1 = P(LedState.FiveHz, true); });
                    Edit<GalaxyRecord>(control, 2, r => { r.Function = GalaxyFunction.Group; r.Number = 32; r.Param0 = P(LedState.Static); r.Param1 = P(LedState.OneHz, true); r.Param2 = P(LedState.NegStatic, true); });
                    Edit<GalaxyRecord>(control, 3, r => { r.Function = GalaxyFunction.Max; r.Number = 100; r.SubNumber = 2; r.Param0 = P(LedState.OneHz, true); });
                    Edit<GalaxyRecord>(control, 4, r => { r.Function = GalaxyFunction.Rio; r.Number = 64; r.Param1 = P(LedState.Static, true); });
                    Edit<GalaxyRecord>(control, 128, r => { r.Function = GalaxyFunction.System; r.Param2 = P(LedState.FiveHz, true); });
                    break;
                case ControlType.GalaxySia:
                case ControlType.GalaxySiaQuery:
                    // GalaxySiaQuery stores no Output buzzers; neither layout has a Param3 buzzer.
                    Edit<GalaxySiaRecord>(control, 1, r => { r.Function = GalaxySiaFunction.Line; r.Number = 520; r.SubNumber = 16; r.Param0 = P(LedState.NegStatic, true); r.Param1 = P(LedState.OneHz, true); r.Param2 = P(LedState.FiveHz, true); r.Param3 = P(LedState.Static); });
                    Edit<GalaxySiaRecord>(control, 2, r => { r.Function = GalaxySiaFunction.Group; r.Number = 32; r.Param0 = P(LedState.OneHz, true); r.Param1 = P(LedState.FiveHz, true); r.Param2 = P(LedState.Static, true); r.Param3 = P(LedState.NegStatic); });
                    Edit<GalaxySiaRecord>(control, 128, r => { r.Function = GalaxySiaFunction.Output; r.Number = 260; r.Param0 = P(LedState.Static); r.Param3 = P(LedState.FiveHz); });
                    break;
                case ControlType.Polon4xxx:
                    Edit<Polon4xxxRecord>(control, 1, r => { r.Function = Polon4xxxFunction.AlarmInput; r.Central = 16; r.Number = 1024; r.SubNumber = 0; r.Param0 = P(LedState.NegStatic, true); r.Param1 = P(LedState.OneHz, true); });
                    // Fields not set in the lambda keep the factory's values; here only Function,
                    // SubNumber and Param2 change.
                    Edit<Polon4xxxRecord>(control, 2, r => { r.Function = Polon4xxxFunction.TechInput; r.SubNumber = 8; r.Param2 = P(LedState.FiveHz, true); });
                    Edit<Polon4xxxRecord>(control, 3, r => { r.Function = Polon4xxxFunction.TechOutput; r.Number = 2; r.SubNumber = 8; r.Param0 = P(LedState.Static, true); });
                    Edit<Polon4xxxRecord>(control, 4, r => { r.Function = Polon4xxxFunction.RelayOutput; r.Number = 16; r.SubNumber = 0; r.Param2 = P(LedState.Static); });
                    Edit<Polon4xxxRecord>(control, 128, r => { r.Function = Polon4xxxFunction.CtrlLine; r.Number = 8; r.SubNumber = 0; r.Param1 = P(LedState.FiveHz, true); });
                    break;
                case ControlType.Polon4xxxV8:
                    // Central 32 and Number 16384 are larger than the 16 and 1024 used for
                    // Polon4xxx above. The V8 case also uses Number 16384 for RelayOutput, and it
                    // is the only case that edits a TechInputAlarm record.
                    Edit<Polon4xxxRecord>(control, 1, r => { r.Function = Polon4xxxFunction.AlarmInput; r.Central = 32; r.Number = 16384; r.Param0 = P(LedState.NegStatic, true); r.Param1 = P(LedState.OneHz, true); });
                    Edit<Polon4xxxRecord>(control, 2, r => { r.Function = Polon4xxxFunction.TechInput; r.SubNumber = 8; r.Param2 = P(LedState.FiveHz, true); });
                    Edit<Polon4xxxRecord>(control, 3, r => { r.Function = Polon4xxxFunction.TechInputAlarm; r.SubNumber = 2; r.Param2 = P(LedState.Static); });
                    Edit<Polon4xxxRecord>(control, 4, r => { r.Function = Polon4xxxFunction.TechOutput; r.Number = 2; r.SubNumber = 8; r.Param0 = P(LedState.Static, true); });
                    Edit<Polon4xxxRecord>(control, 5, r => { r.Function = Polon4xxxFunction.RelayOutput; r.Number = 16384; r.Param2 = P(LedState.NegStatic, true); });
                    Edit<Polon4xxxRecord>(control, 128, r => { r.Function = Polon4xxxFunction.CtrlLine; r.Param1 = P(LedState.FiveHz); });
                    break;
                case ControlType.Polon4xxxTelsap:
                    Edit<Polon4xxxTelsapRecord>(control, 1, r => { r.Function = Polon4xxxTelsapFunction.FireSecondDegree; r.Central = 16; r.SubNumber = 0; r.Param0 = P(LedState.Static, true); r.Param2 = P(LedState.OneHz, true); });
                    Edit<Polon4xxxTelsapRecord>(control, 128, r => { r.Function = Polon4xxxTelsapFunction.AlarmInput; r.Number = 1024; r.SubNumber = 0; r.Param1 = P(LedState.NegStatic, true); });
                    break;
                // Sintony and SintonyGravis share these edits as well as the SintonyRecord class,
                // as the record-class test rows show.
                case ControlType.Sintony:
                case ControlType.SintonyGravis:
                    Edit<SintonyRecord>(control, 1, r => { r.Function = SintonyFunction.Partition; r.Number = 16; r.Param0 = P(LedState.NegStatic, true); r.Param1 = P(LedState.OneHz, true); r.Param2 = P(LedState.FiveHz, true); });
                    Edit<SintonyRecord>(control, 2, r => { r.Function = SintonyFunction.SubPartition; r.Number = 16; r.SubNumber = 8; r.Param0 = P(LedState.Static, true); r.Param1 = P(LedState.FiveHz, true); });
                    Edit<SintonyRecord>(control, 3, r => { r.Function = SintonyFunction.Input; r.Number = 464; r.Param0 = P(LedState.OneHz, true); r.Param1 = P(LedState.Static); r.Param2 = P(LedState.NegStatic, true); });
                    Edit<SintonyRecord>(control, 4, r => { r.Function = SintonyFunction.Output; r.Number = 154; r.Param0 = P(LedState.FiveHz, true); });
                    Edit<SintonyRecord>(control, 128, r => { r.Function = SintonyFunction.System; r.Number = 0; r.Param0 = P(LedState.Static); r.Param1 = P(LedState.OneHz, true); r.Param2 = P(LedState.FiveHz, true); });
                    break;
                case ControlType.SintonyPelco:
                    // Only Function and Number are edited on Pelco records; LED 256 is the last of
                    // its 256 records.
                    Edit<SintonyPelcoRecord>(control, 1, r => { r.Function = SintonyPelcoFunction.Input; r.Number = 464; });
                    Edit<SintonyPelcoRecord>(control, 256, r => { r.Function = SintonyPelcoFunction.Input; });
                    break;
            }
            return control;
        }

        /// <summary>
        /// The cast to IControl&lt;T&gt; throws InvalidCastException if T is not the type's record
        /// class. Single throws unless exactly one record has the LED number. Either way, a wrong
        /// class or a missing LED fails the test.
        /// </summary>
        private static void Edit<T>(IControl control, ushort ledNr, Action<T> edit) where T : IControlRecord, new()
            => edit(((IControl<T>)control).Records.Single(r => r.LedNr == ledNr));

        /// <summary>
        /// Buzzer defaults to false, so P(state) alone gives a param with the buzzer off.
        /// </summary>
        private static ControlRecordParam P(LedState state, bool buzzer = false)
            => new ControlRecordParam { LedState = state, Buzzer = buzzer };
    }
}
