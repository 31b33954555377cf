/*
 * Runs both directions of the UI/engine protocol over real named pipes: SyncClient against an
 * IPCServer that wraps UIToSync.Processor, and UIClient against UIServer. The far side is a
 * RealProxy handler that puts every call into a blocking queue and answers from a table keyed by
 * method name. Each test sets the answers, makes client calls, and then takes the recorded calls
 * in order with Next to check the arguments that crossed the pipe. Engine tests build their pipe
 * names from a fresh suffix, so no two tests share an engine pipe.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using BelleLin;
using SyncUIIPC;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SyncClient, UIClient and UIServer over real named pipes, with handlers of the tests' own on
    /// the far side (the UI's handler, GalvaRia.Model.IPC, needs WPF).
    /// </summary>
    public class IpcTests
    {
        /// <summary>
        /// A folder with id "0", used as a search scope and as a path entry; the "0" is checked
        /// after each round trip to prove the identifier survived it.
        /// </summary>
        private static readonly ItemIdentifier Root = new ItemIdentifier { Id = "0", ItemType = ItemType.Folder, FileSystem = FileSystem.Milaren };

        /// <summary>A handler for interface T: records each call and answers from Answers by method name, else with the default.</summary>
        private sealed class Handler<T> : RealProxy where T : class
        {
            /// <summary>
            /// Read on the server's thread inside Invoke, so set an entry before the client call
            /// that should see it; the engine-to-UI test swaps entries between calls.
            /// </summary>
            public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
            /// <summary>
            /// Lets the test thread wait for calls that arrive on pipe threads.
            /// </summary>
            private readonly BlockingCollection<IMethodCallMessage> calls = new BlockingCollection<IMethodCallMessage>();

            public Handler() : base(typeof(T)) { }

            public T Proxy => (T)GetTransparentProxy();

            /// <summary>
            /// Records the call first, so throwing answers are still recorded. An Exception answer
            /// goes back as a thrown ReturnMessage. Otherwise the answer is returned, or zero for a
            /// value type (an int method gives 0), or null for a reference type or void.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                calls.Add(call);
                Answers.TryGetValue(call.MethodName, out var answer);
                if (answer is Exception e)
                {
                    return new ReturnMessage(e, call);
                }
                // System.Void counts as a value type, and Activator.CreateInstance would throw on
                // it, so void is excluded from the zero default.
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                return new ReturnMessage(answer ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null), null, 0, call.LogicalCallContext, call);
            }

            /// <summary>The arguments of the next recorded call, which must be to method.</summary>
            public object[] Next(string method)
            {
                // Waits up to 5000 ms. Calls come out in arrival order, so a test must take every
                // recorded call, including ones it does not check, before it reaches the next one.
                Assert.True(calls.TryTake(out var call, 5000), $"no call to {method}");
                Assert.Equal(method, call.MethodName);
                return call.Args;
            }

            /// <summary>
            /// True once every recorded call has been taken; used to prove that nothing reached the
            /// handler after Quit.
            /// </summary>
            public bool Idle => calls.Count == 0;
        }

        private static string NewSuffix() => Guid.NewGuid().ToString("N");

        /// <summary>
        /// The name is built from "EngineServer" and the suffix; SyncClient(suffix) has to reach
        /// this same pipe, or every call falls back to its default.
        /// </summary>
        private static IPCServer EngineServer(UIToSync.ISync handler, string suffix) =>
            new IPCServer(Utilities.Utilities.GetUniquePipeName("EngineServer", suffix), new UIToSync.Processor(handler));

        [Fact]
        public void UICallsReachTheEngineAndReturnItsAnswers()
        {
            var suffix = NewSuffix();
            var engine = new Handler<UIToSync.ISync>();
            engine.Answers["search"] = 7;
            // The protocol carries hidden states as ints, so the enum is cast both here and in the
            // assert.
            engine.Answers["getHiddenStates"] = new Dictionary<string, int> { { "a", (int)HiddenState.Hidden } };
            engine.Answers["problemItems"] = new List<ProblemItem>
            {
                new ProblemItem { Item = new ItemInfo { Id = Root, Path = new List<string> { "x", "y" } }, Reasons = new List<ProblemItemReason> { ProblemItemReason.TreeLoop } }
            };
            using (var server = EngineServer(engine.Proxy, suffix))
            using (var client = new SyncClient(suffix))
            {
                // The server is started before the first call; otherwise UIReady would have no
                // pipe to reach.
                server.Start();
                client.UIReady(true);
                Assert.Equal(new object[] { true }, engine.Next("uiReady"));

                Assert.Equal(7, client.Search("report", Root, 25));
                var args = engine.Next("search");
                Assert.Equal("report", args[0]);
                // The identifier is rebuilt on the far side, so its fields are compared rather
                // than the reference.
                Assert.Equal(FileSystem.Milaren, ((ItemIdentifier)args[1]).FileSystem);
                Assert.Equal(25, args[2]);

                var ids = new List<ItemIdentifier> { new ItemIdentifier { Id = "a", ItemType = ItemType.Package } };
                Assert.Equal((int)HiddenState.Hidden, client.GetHiddenStates(ids)["a"]);
                // The single argument is the list sent; its one entry must keep ItemType.Package.
                Assert.Equal(ItemType.Package, ((List<ItemIdentifier>)engine.Next("getHiddenStates")[0]).Single().ItemType);

                var problem = Assert.Single(client.ProblemItems(true, false));
                Assert.Equal(new[] { "x", "y" }, problem.Item.Path);
                Assert.Equal(ProblemItemReason.TreeLoop, problem.Reasons.Single());
                Assert.Equal("0", problem.Item.Id.Id);
            }
        }

        [Fact]
        public void EngineCallsReachTheUIHandlerAndReturnItsAnswers()
        {
            var ui = new Handler<SyncToUI.ISync>();
            ui.Answers["showPrompt"] = 3;
            ui.Answers["getStrings"] = new Dictionary<StringID, string> { { StringID.Lock, "Lock" } };
            // Both ends as the UI and the engine make them, with the suffix of the command line (none here).
            using (var server = new UIServer(ui.Proxy, true))
            using (var client = new UIClient(true))
            {
                server.Start();
                // Size is 2^40 = 1,099,511,627,776, beyond the int range, so the assert proves
                // that sizes cross as 64-bit values.
                var item = new ItemInfo { Name = "a.txt", PathIds = new List<ItemIdentifier> { Root }, HiddenState = HiddenState.Mixed, Size = 1L << 40 };
                client.SearchResponse(5, new SearchResults { Code = MilarenItemRequestReturnCode.ErrTimeout, Results = new List<ItemInfo> { item } });
                var args = ui.Next("searchResponse");
                Assert.Equal(5, args[0]);
                var results = (SearchResults)args[1];
                Assert.Equal(MilarenItemRequestReturnCode.ErrTimeout, results.Code);
                var received = results.Results.Single();
                // One tuple compare checks name, hidden state, size and the path id together.
                Assert.Equal(("a.txt", HiddenState.Mixed, 1L << 40, "0"), (received.Name, received.HiddenState, received.Size, received.PathIds.Single().Id));

                Assert.Equal(3, client.ShowPrompt(PromptType.ShareFailed, new Dictionary<string, string> { { "failure_reason", "NetworkError" } }));
                Assert.Equal("NetworkError", ((Dictionary<string, string>)ui.Next("showPrompt")[1])["failure_reason"]);
                Assert.Equal("Lock", client.GetStrings(new List<StringID> { StringID.Lock })[StringID.Lock]);
                Assert.Equal(StringID.Lock, ((List<StringID>)ui.Next("getStrings")[0]).Single());

                // A handler that throws costs the engine only that answer, not the connection.
                ui.Answers["getStrings"] = new System.ComponentModel.InvalidEnumArgumentException();
                // The handler throws, and the client gets null for this reference-typed answer
                // instead of an exception.
                Assert.Null(client.GetStrings(new List<StringID> { StringID.ConfirmationPromptMove }));
                // Drains the recorded throwing call so that the next Next lines up with
                // onlineStatus.
                ui.Next("getStrings");
                ui.Answers["onlineStatus"] = new System.ComponentModel.InvalidEnumArgumentException();
                // The value 9 is cast without checking; the assert shows it arrives unchanged even
                // though the handler throws.
                client.OnlineStatus((OnlineStatus)9);
                Assert.Equal((OnlineStatus)9, ui.Next("onlineStatus")[0]);
                // After two throwing calls, the same connection still returns 3, so a failing
                // handler does not close it.
                Assert.Equal(3, client.ShowPrompt(PromptType.Login, new Dictionary<string, string>()));
            }
        }

        [Fact]
        public void WithoutAServerCallsReturnTheirDefaults()
        {
            // No server listens on a fresh suffix, so every call fails to connect and returns its
            // fallback.
            using (var client = new SyncClient(NewSuffix(), 2))
            {
                client.UIReady(false);
                Assert.Equal(0, client.ProcessId());
                // Search falls back to -1, not 0, and ProblemItems to an empty list, while
                // GetHiddenStates gives null; callers must handle each shape.
                Assert.Equal(-1, client.Search("x", Root, 5));
                Assert.False(client.SearchMore(1, 5));
                Assert.Empty(client.ProblemItems(false, false));
                Assert.Null(client.GetHiddenStates(new List<ItemIdentifier>()));
                Assert.Equal("https://app.cloudsync.example/", client.GetWebappUrl());
            }
        }

        [Fact]
        public void ABrokenConnectionIsRemadeUntilQuitDisablesTheClient()
        {
            var suffix = NewSuffix();
            var engine = new Handler<UIToSync.ISync>();
            engine.Answers["processId"] = 42;
            // One client outlives two servers on the same pipe name.
            using (var client = new SyncClient(suffix, 2))
            {
                using (var server = EngineServer(engine.Proxy, suffix))
                {
                    server.Start();
                    Assert.Equal(42, client.ProcessId());
                }
                // With the first server disposed, the call returns 0 instead of throwing.
                Assert.Equal(0, client.ProcessId());
                // A new server on the same name is reached by the same client, which reconnects by
                // itself.
                using (var server = EngineServer(engine.Proxy, suffix))
                {
                    server.Start();
                    Assert.Equal(42, client.ProcessId());
                    client.Quit(QuitReason.Logout);
                    // The handler is shared by both servers, so its queue holds the two processId
                    // calls that succeeded, one per server, before the quit call.
                    engine.Next("processId");
                    engine.Next("processId");
                    Assert.Equal(QuitReason.Logout, engine.Next("quit")[0]);
                    // After Quit, ProcessId returns 0 and sends nothing (Idle stays true), so Quit
                    // disables the client and not just the current connection.
                    Assert.Equal(0, client.ProcessId());
                    Assert.True(engine.Idle);
                }
            }
        }
    }
}
