using System;
using System.Linq;
using System.Threading;
using GarteMex.Logic.Controls;
using GarteMex.Logic.Processors;
using Xunit;

namespace GarteMex.Tests
{
    /// <summary>
    /// Memory images both ways through ProcessorFactory, as MainVM's WriteControl and ReadControl
    /// use the processor.
    /// </summary>
    public class ProcessorTests
    {
        /// <summary>
        /// SintonyGravis is left out of the blank read: it reads with Sintony's processor.
        /// </summary>
        public static TheoryData<string> ProcessedTypes
            => new TheoryData<string>(Enum.GetNames<ControlType>().Where(t => t != nameof(ControlType.SintonyGravis)));

        [Theory]
        [MemberData(nameof(ControlTests.AllTypes), MemberType = typeof(ControlTests))]
        public void WrittenImageReadsBackTheTypeAndTheSameRecords(string typeName)
        {
            var type = Enum.Parse<ControlType>(typeName);
            var control = ControlTests.CreateEdited(type);
            var processor = new ProcessorFactory().CreateProcessor(type);

            var read = processor.ProcessData(processor.ProcessControl(control, CancellationToken.None));

            Assert.Equal(type, read.ControlType);
            Assert.Equal(ControlTests.RecordsXml(control), ControlTests.RecordsXml(read));
        }

        [Theory]
        [MemberData(nameof(ProcessedTypes))]
        public void BlankBoardImageReads(string typeName)
        {
            var type = Enum.Parse<ControlType>(typeName);
            // An erased board reads as 0xFF throughout; 8 KiB spans each small type's slot table.
            var blank = Enumerable.Repeat((byte)0xFF, 0x2000).ToArray();

            Assert.NotNull(new ProcessorFactory().CreateProcessor(type).ProcessData(blank));
        }

        [Fact]
        public void GalaxySiaQueryWritesThePinAfterTheInputKeys()
        {
            var processor = new ProcessorFactory().CreateProcessor(ControlType.GalaxySiaQuery);
            processor.ControllerPin = new byte[] { 9, 8, 7, 1, 2, 3 };

            var data = processor.ProcessControl(new ControlFactory().CreateControl(ControlType.GalaxySiaQuery), CancellationToken.None);

            // The slot table runs from 0x1000 to 0x1CB0 and 9 input-key bytes follow it.
            Assert.Equal(new byte[] { 9, 8, 7, 1, 2, 3 }, data.Skip(0x1CB9).Take(6));
        }
    }
}
