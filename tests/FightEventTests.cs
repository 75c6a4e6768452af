/*
 * Checks the three ways FightEvent keys its listeners: by a typed IEvent class, by a string name
 * and by an int. For each it tests On, Once, Off and Emit.
 */
using System;
using HotUpdateScripts;
using Xunit;

namespace HotUpdateScripts.Tests
{
    public class FightEventTests
    {
        private class Hit : FightEvent.IEvent
        {
            public int Value;
        }

        [Fact]
        public void TypedEventsReachTheirListenersUntilRemoved()
        {
            var bus = new FightEvent();
            int sum = 0, once = 0;
            // The handler is kept in a variable so that Off can be given the same delegate
            // instance that On registered.
            Action<Hit> onHit = hit => sum += hit.Value;
            bus.On(onHit);
            bus.Once<Hit>(hit => once++);

            bus.Emit(new Hit { Value = 2 });
            bus.Emit(new Hit { Value = 3 });
            bus.Off(onHit);
            bus.Emit(new Hit { Value = 4 });

            // Only the first two emits reach the listener, so the sum is 2 + 3 = 5. The Once
            // listener runs on the first emit only.
            Assert.Equal(5, sum);
            Assert.Equal(1, once);
        }

        [Fact]
        public void NamedAndNumberedEventsPassTheirArguments()
        {
            var bus = new FightEvent();
            object[] named = null;
            int numbered = 0, once = 0;
            // The handler is kept so that Off(7, onNumber) can remove this one listener by its
            // instance.
            Action<object[]> onNumber = args => numbered += (int)args[0];
            bus.On("hp", args => named = args);
            bus.On(7, onNumber);
            bus.Once(7, args => once++);

            bus.Emit("hp", 1, "a");
            bus.Emit(7, 3);
            bus.Emit(7, 4);
            bus.Off(7, onNumber);
            bus.Emit(7, 5);
            bus.Off("hp");
            bus.Emit("hp", 2);

            // The named listener gets the arguments after the name. Off("hp") takes no handler,
            // and the later emit with 2 must not overwrite the saved arguments.
            Assert.Equal(new object[] { 1, "a" }, named);
            // Only 3 + 4 reach the listener before it is removed, so the total is 7.
            Assert.Equal(7, numbered);
            Assert.Equal(1, once);
        }
    }
}
