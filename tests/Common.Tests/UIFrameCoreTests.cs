/*
 * Tests the UI framework's list and command types. These cover PList's stack, queue and rotation
 * helpers and the Added and Deleted events they raise, property-change notification on a module
 * item, and how CommandBase, DelegateCommand, AsyncCommand and RelayCommand execute and report
 * CanExecute.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.ApiCore;
using Common.UIFrame.Command;
using Common.UIFrame.Control.List;
using Common.UIFrame.Flow;
using Xunit;

namespace Common.Tests
{
    public class UIFrameCoreTests
    {
        [Fact]
        public void PListRaisesAddedAndDeletedThroughItsHelpers()
        {
            var list = new[] { 1, 2, 3, 4 }.ToPList();
            var log = new List<string>();
            list.Added += v => log.Add("+" + v);
            list.Deleted += v => log.Add("-" + v);

            // Push(5) raises no Added, so the log starts with +6. Pop then takes 6 from the end
            // and DeEnqueue takes 1 from the front, leaving [2,3,4,5].
            list.Push(5);
            list.Add(6);
            Assert.Equal(6, list.Pop());
            Assert.Equal(1, list.DeEnqueue());
            list.Scroll(1);
            // Scroll(1) appends 2 before removing it from the front, which logs +2 then -2 and
            // leaves [3,4,5,2].
            Assert.Equal(new[] { 3, 4, 5, 2 }, list);
            list.RemoveRange(new[] { 4, 5 });
            Assert.Equal(new[] { 3, 2 }, list);
            Assert.Equal(new[] { "+6", "-6", "-1", "+2", "-2", "-4", "-5" }, log);
        }

        [Fact]
        public void PListErrorPathsAndBulkEvents()
        {
            var list = new PList<string>();
            int added = 0, deleted = 0;
            list.Added += v => added++;
            list.Deleted += v => deleted++;
            // Pop and DeEnqueue on an empty list throw instead of returning a default.
            Assert.Throws<ArgumentOutOfRangeException>(() => list.Pop());
            Assert.Throws<ArgumentOutOfRangeException>(() => list.DeEnqueue());
            list.AddRange(new List<string> { "a", "b" });
            list.AddRange((IEnumerable<string>)new[] { "c", "d" });
            // The two AddRange calls together raise three Added events for four items.
            Assert.Equal(3, added);
            // Removing an absent item throws rather than returning false.
            Assert.Throws<ArgumentOutOfRangeException>(() => list.Remove("z"));
            list.RemoveRange((IEnumerable<string>)new string[0]);
            list.Clear();
            // The failed Remove, the empty RemoveRange and Clear raise four Deleted events between
            // them, and the list ends empty.
            Assert.Equal((0, 4), (list.Count, deleted));
        }

        [Fact]
        public void ModuleItemsRaisePropertyChanged()
        {
            var item = new ModuleItemCarInfoEx();
            var names = new List<string>();
            item.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            item.ModuleName = "m";
            item.CarName = "c";
            item.yearType = 2020;
            // Each setter raises PropertyChanged once, in order, with a name matching the
            // property, including the lower-case yearType.
            Assert.Equal(new[] { "ModuleName", "CarName", "yearType" }, names);
        }

        /// <summary>
        /// Records the last parameter and raises CanExecuteChanged from inside OnExecute, so one
        /// Execute gives one notification.
        /// </summary>
        private class Counting : CommandBase
        {
            public object Last;

            protected override void OnExecute(object parameter)
            {
                this.Last = parameter;
                this.RaiseCanExecuteChanged();
            }
        }

        [Fact]
        public void CommandBaseAndDelegateCommandRunAndNotify()
        {
            var command = new Counting();
            int changed = 0;
            command.CanExecuteChanged += (s, e) => changed++;
            command.Execute("x");
            // CanExecute stays true because Counting does not override it.
            Assert.Equal(("x", 1, true), (command.Last, changed, command.CanExecute(null)));

            var del = new DelegateCommand();
            // With no delegates set, the command can execute and Execute does nothing.
            Assert.True(del.CanExecute(1));
            del.Execute(1);
            object seen = null;
            del.ExecuteAction = p => seen = p;
            del.CanExecuteFunc = p => (int)p > 0;
            // CanExecuteChanged passes the command itself as sender, so the raise below overwrites
            // seen with del.
            del.CanExecuteChanged += (s, e) => seen = s;
            del.Execute(7);
            Assert.Equal((7, false), (seen, del.CanExecute(0)));
            del.RaiseCanExecuteChanged();
            Assert.Same(del, seen);
        }

        [Fact]
        public void AsyncCommandCreateFormsRunTheirDelegate()
        {
            var factory = new AsyncCommand();
            int ran = 0;
            var plain = factory.Create(async () => { await Task.Yield(); ran++; });
            var result = factory.Create(() => Task.FromResult(5));
            var token = factory.Create(async t => { await Task.Yield(); ran += t.CanBeCanceled ? 10 : 1; });
            var tokenResult = factory.Create(t => Task.FromResult(t.IsCancellationRequested ? "cancelled" : "ok"));
            foreach (ICommand command in new ICommand[] { plain, result, token, tokenResult })
            {
                command.Execute(null);
            }
            Assert.Null(plain.Execution.Result);
            Assert.Null(token.Execution.Result);
            // ran is 2: the plain delegate adds 1 and the token delegate adds 1, so its token
            // cannot be cancelled. The token-result delegate likewise sees no cancellation
            // request.
            Assert.Equal((5, "ok", 2), (result.Execution.Result, tokenResult.Execution.Result, ran));
        }

        [Fact]
        public void RelayCommandHandsThePageNumberOn()
        {
            int page = 0;
            // Create wraps a typed action, and the boxed 3 reaches it as an int.
            ICommand command = RelayCommand<int>.Create(p => page = p);
            command.Execute(3);
            Assert.Equal(3, page);
        }
    }
}
