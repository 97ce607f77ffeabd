/*
 * Tests the string-keyed event registry. Listeners are added through an owner object for zero to
 * four typed arguments or for an object-array handler, then dispatched by key. The tests also
 * cover removing one listener or everything an owner added, editing listeners during a dispatch,
 * and the messages logged for unknown keys and null handlers. The registry is shared: it is also
 * reached through EventControl.Instance, and tests run one at a time. So each test ends by
 * removing its owner's listeners, which keeps them out of later tests.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace XXEngine.Tests
{
    public class EventTests
    {
        [Fact]
        public void DispatchReachesEachListenerWithItsArguments()
        {
            var owner = new object();
            var got = new List<string>();
            owner.AddListener("e0", () => got.Add("0"));
            owner.AddListener<int>("e1", a => got.Add("1:" + a));
            owner.AddListener<int, string>("e2", (a, b) => got.Add("2:" + a + b));
            owner.AddListener<int, string, bool>("e3", (a, b, c) => got.Add("3:" + a + b + c));
            owner.AddListener<int, string, bool, char>("e4", (a, b, c, d) => got.Add("4:" + a + b + c + d));
            // The EventHandler cast picks the overload whose handler takes the dispatched values
            // as one object array. Dispatch with new object[] { 5, "y" } therefore reaches it as
            // args, and it joins them into "h:5,y".
            owner.AddListener("eh", (Event.EventHandler)(args => got.Add("h:" + string.Join(",", args))));
            // This is a second listener on "e1". The expected list has "1:7" before "1b:7", so
            // listeners under one key run in the order they were added.
            owner.AddListener("e1", (Action<int>)(a => got.Add("1b:" + a)));

            owner.Dispatch("e0");
            owner.Dispatch("e1", 7);
            owner.Dispatch("e2", 1, "x");
            owner.Dispatch("e3", 1, "x", true);
            owner.Dispatch("e4", 1, "x", true, 'c');
            owner.Dispatch("eh", new object[] { 5, "y" });

            Assert.Equal(new[] { "0", "1:7", "1b:7", "2:1x", "3:1xTrue", "4:1xTruec", "h:5,y" }, got);
            // With no arguments, RemvoeListener drops every listener this owner added, so none of
            // them are left in the shared registry for later tests.
            owner.RemvoeListener();
        }

        [Fact]
        public void RemovingOneListenerKeepsTheOthers()
        {
            var owner = new object();
            int a = 0, b = 0;
            Action<int> first = x => a += x;
            Action<int> second = x => b += x;
            owner.AddListener("remove-one", first);
            owner.AddListener("remove-one", second);

            owner.RemvoeListener("remove-one", first);
            owner.Dispatch("remove-one", 2);

            Assert.Equal((0, 2), (a, b));
            owner.RemvoeListener();
        }

        [Fact]
        public void RemovingAnOwnerRemovesOnlyWhatItAdded()
        {
            var owner = new object();
            var other = new object();
            int mine = 0, theirs = 0;
            owner.AddListener("owned", () => mine++);
            owner.AddListener<int>("owned-1", x => mine += x);
            other.AddListener("owned", () => theirs++);

            owner.RemvoeListener();
            owner.Dispatch("owned");
            owner.Dispatch("owned-1", 5);

            // theirs is 1 because Dispatch from owner still reaches the listener that other added
            // under "owned". Dispatch goes by key, while removal went by owner, and owned-1 has no
            // listener left.
            Assert.Equal((0, 1), (mine, theirs));
            other.RemvoeListener();
        }

        [Fact]
        public void ListenersMayRemoveThemselvesOrAddOthersWhileDispatched()
        {
            var owner = new object();
            var got = new List<string>();
            Action once = null;
            once = () =>
            {
                got.Add("once");
                owner.RemvoeListener("changing", once);
                owner.AddListener("changing", () => got.Add("added"));
            };
            owner.AddListener("changing", once);
            owner.AddListener("changing", () => got.Add("kept"));

            owner.Dispatch("changing");
            owner.Dispatch("changing");

            // The first dispatch runs "once" and "kept" but not the listener that "once" added.
            // The second runs "kept" and then that new one. Changes made during a dispatch
            // therefore take effect from the next dispatch.
            Assert.Equal(new[] { "once", "kept", "kept", "added" }, got);
            owner.RemvoeListener();
        }

        [Fact]
        public void UnknownKeyOnlyWarns()
        {
            string log = Engine.Logged(() =>
            {
                new object().Dispatch("never-added", 1);
                // Removing from a key that was never added only logs the second message below;
                // neither call throws.
                EventControl.Instance.RemvoeListener("never-added", (Action)(() => { }));
            });

            Assert.Contains("This event key is not exist: never-added", log);
            Assert.Contains("The Key Is Non-Exist In Delegate List...never-added", log);
        }

        [Fact]
        public void NullHandlerIsRefused()
        {
            // A null handler is not stored; the call only logs the message naming the key.
            string log = Engine.Logged(() => EventControl.Instance.AddListener("null-handler", (Action)null));

            Assert.Contains("Add Listener Is Null...null-handler", log);
        }
    }
}
