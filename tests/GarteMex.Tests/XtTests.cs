using System.Collections.Generic;
using System.ComponentModel;
using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using Xt.Helpers;
using Xunit;

namespace GarteMex.Tests
{
    public class XtTests
    {
        /// <summary>
        /// As Controller looks in its receive buffer for the model id and the restart sequence.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 1, 2, 3, 4 }, new byte[] { 3, 4 }, true)]
        [InlineData(new byte[] { 1, 2, 1, 2, 3 }, new byte[] { 1, 2, 3 }, true)]
        [InlineData(new byte[] { 1, 2, 3 }, new byte[] { 2, 4 }, false)]
        [InlineData(new byte[] { 1, 2 }, new byte[] { 1, 2, 3 }, false)]
        [InlineData(new byte[] { 1, 2 }, new byte[] { }, false)]
        public void ContainsSequenceFindsOnlyAWholeContiguousNonEmptyPattern(byte[] buffer, byte[] pattern, bool found)
        {
            Assert.Equal(found, new List<byte>(buffer).ContainsSequence(pattern));
        }

        [Theory]
        [InlineData(ControlType.GalaxySia, "GalaxySIA")]
        [InlineData(GalaxyFunction.Rio, "Rio")]
        public void EnumTypeConverterShowsTheResourceStringElseTheNameAndReadsItBack(object value, string text)
        {
            var converter = TypeDescriptor.GetConverter(value.GetType());

            Assert.Equal(text, converter.ConvertToString(value));
            Assert.Equal(value, converter.ConvertFromString(text));
        }

        [Theory]
        [InlineData("GalaxySia", ControlType.GalaxySia)]
        [InlineData("AritechPrinter\r\n", ControlType.AritechPrinter)]
        public void EnumTypeConverterReadsTheMemberNameAndTheStoredSetting(string text, ControlType value)
        {
            var converter = TypeDescriptor.GetConverter(typeof(ControlType));

            Assert.Equal(value, converter.ConvertFromInvariantString(text));
        }
    }
}
