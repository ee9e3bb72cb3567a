/*
 * Unit tests for the list, collection, dynamic and enum-conversion helpers the program uses. Each
 * test builds its own objects and asserts on the result, so the tests share no state and can run
 * in any order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using Xt;
using Xt.Collections;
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
            // The buffer is copied into a List<byte> so the extension runs on a list. In the
            // second case a partial 1,2 at index 0 is followed by the full match at index 2. A
            // pattern longer than the buffer, or an empty pattern, counts as not found.
            Assert.Equal(found, new List<byte>(buffer).ContainsSequence(pattern));
        }

        /// <summary>
        /// MainVM's selection goes through AddRange and Refresh; a bound view takes a Reset, not an
        /// Add of several items or no event args.
        /// </summary>
        [Fact]
        public void XtObservableCollectionTellsOfARangeAndOfARefreshWithAReset()
        {
            var collection = new XtObservableCollection<int>();
            var actions = new List<NotifyCollectionChangedAction>();
            // Only the action of each event is kept, so both the number and the order of
            // notifications can be compared.
            collection.CollectionChanged += (s, e) => actions.Add(e.Action);

            collection.AddRange(new[] { 1, 2 });
            collection.Refresh();

            Assert.Equal(new[] { 1, 2 }, collection);
            // One Reset for each call: adding two items raises a single Reset rather than two Add
            // events.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Reset }, actions);
        }

        [Fact]
        public void StaticDynamicWrapperCallsTheOverloadThatTakesTheArguments()
        {
            // Calls on the dynamic object are dispatched by the wrapper to the static methods of
            // Math.
            dynamic math = new StaticDynamicWrapper(typeof(Math));

            Assert.Equal(2, (int)math.Max(1, 2));
            // With double arguments the double overload of Max is chosen, so the result is 2.5
            // rather than an integer.
            Assert.Equal(2.5, (double)math.Max(1.0, 2.5));
        }

        [Theory]
        [InlineData(ControlType.GalaxySia, "GalaxySIA")]
        [InlineData(GalaxyFunction.Rio, "Rio")]
        public void EnumTypeConverterShowsTheResourceStringElseTheNameAndReadsItBack(object value, string text)
        {
            var converter = TypeDescriptor.GetConverter(value.GetType());

            // The expected text differs from the member name for GalaxySia but equals it for Rio.
            // ConvertFromString must turn each text back into the same value.
            Assert.Equal(text, converter.ConvertToString(value));
            Assert.Equal(value, converter.ConvertFromString(text));
        }

        [Theory]
        [InlineData("GalaxySia", ControlType.GalaxySia)]
        [InlineData("AritechPrinter\r\n", ControlType.AritechPrinter)]
        public void EnumTypeConverterReadsTheMemberNameAndTheStoredSetting(string text, ControlType value)
        {
            var converter = TypeDescriptor.GetConverter(typeof(ControlType));

            // The second case has a trailing CR LF, which must not stop the text from being read
            // back as AritechPrinter.
            Assert.Equal(value, converter.ConvertFromInvariantString(text));
        }
    }
}
