/*
 * Tests the gateway's handling of text messages and of admin requests. GatewayTextAdminTests share
 * one gateway process, so accounts and settings one test writes stay in place for the other. They
 * send a text to a radio when no radio can deliver it, and check the admin settings, the account
 * messages and the disconnect message. TextQueueTests builds a TextMessageManager directly over a
 * ProxyRadio wrapping a TextRadio, whose FakeTextMsg decides through its Fail and Ack flags
 * whether each send fails and whether an ack follows. Every status the queue reports is recorded
 * for the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using mototrbo_lib.XCMP;
using TurboVUi;
using TurboVUi.Radio_Adapters;
using TurboVUi.Radio_Adapters.EmptyAdapter;
using TurboVUi.Radio_Adapters.ProxyAdapter;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Both tests share this one process, and with it its ServerSettings.cfg on disk.
    /// </summary>
    public class GatewayTextAdminTests : IClassFixture<GatewayProcess>
    {
        readonly GatewayProcess gateway;

        public GatewayTextAdminTests(GatewayProcess gateway) { this.gateway = gateway; }

        [Fact]
        public void TextToARadioGetsItsStatesAndOthersSeeTheHistory()
        {
            using (var sender = new GatewaySession())
            using (var other = new GatewaySession())
            {
                sender.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-x");
                other.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-y");
                sender.Connection.SendObject(new SendTextMsg(User.CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, 101, ""), "hello"));
                // OnSendTextMsg carries the tmsid that the ack and the history events below refer
                // to.
                var queued = sender.Wait<OnSendTextMsg>();
                Assert.Equal("hello", queued.text);
                // The unlicensed radio (none) sends nothing: three tries, 15 s apart, then the failure.
                var ack = sender.Wait<AckTextMsg>(60000);
                Assert.Equal(queued.tmsid, ack.tmsid);
                Assert.False(ack.success);
                // Wait searches everything the other session has received, so both the sending and
                // the failure events can be found after the fact.
                Assert.NotNull(other.Wait<GWTextHistoryEvent>(m => m.id == queued.tmsid && m.status == GwTMSSStatus.tmsstSending));
                Assert.NotNull(other.Wait<GWTextHistoryEvent>(m => m.id == queued.tmsid && m.status == GwTMSSStatus.tmsstFail));
            }
        }

        [Fact]
        public void AdminReadsSettingsAddsAnAccountThatChangesItsPasswordAndDisconnectsIt()
        {
            using (var admin = new GatewaySession())
            using (var nonAdmin = new GatewaySession())
            {
                admin.Login(LICENSE_TYPE.CONSOLE, "admin", "admin", 8, "licence-z");
                // A console login with the user password is no admin: its admin messages are refused.
                nonAdmin.Login(LICENSE_TYPE.CONSOLE, "user", "user", 8, "licence-w");
                // These requests go out before the admin's. By the checks at the end of the admin
                // steps, any reply to them would have had time to arrive.
                nonAdmin.Connection.SendObject(new GetGatewaySettingsMsg());
                nonAdmin.Connection.SendObject(new ConfigUserAccountsMsg(new UserAccount[0]));

                admin.Connection.SendObject(new GetGatewaySettingsMsg());
                var settings = admin.Wait<GetGatewaySettingsMsg>();
                // At this point the settings hold the admin account only.
                Assert.Equal(new[] { "admin" }, settings.accounts.Select(a => a.user));
                Assert.Equal(0, settings.GatewayLicenses);
                // The date an admin sets (within the demo logins' 30 minutes) is the next get's.
                var date = DateTime.UtcNow.AddMinutes(10);
                // Every field except NetworkInfo and DateTime is copied back from the get, so only
                // those two change.
                admin.Connection.SendObject(new SetGatewaySettingsMsg { RadioId = settings.RadioId, NetworkInfo = new NetworkInfo(false, "192.168.1.50", "255.255.255.0", "", ""), CAINetwork = settings.CAINetwork, CAIGroupNetwork = settings.CAIGroupNetwork,
                    ARSPort = settings.ARSPort, TMSPort = settings.TMSPort, AudioTx = settings.AudioTx, AudioRx = settings.AudioRx, DateTime = date, accounts = settings.accounts, aliases = settings.aliases });
                Assert.Equal(GatewaySettingsReplyEnum.SUCCESS, admin.Wait<GatewaySettingsReplyMsg>().response);
                admin.Clear();
                admin.Connection.SendObject(new GetGatewaySettingsMsg());
                // The range allows up to a minute between the date that was set and the one read
                // back.
                Assert.InRange(admin.Wait<GetGatewaySettingsMsg>().DateTime, date, date.AddMinutes(1));
                admin.Connection.SendObject(new ConfigUserAccountsMsg(new[] { new UserAccount("dispatcher", "pw", false) }));
                Assert.Equal(SERVER_REPLY.SUCCESS, admin.Wait<ServerReplyMsg>().reply);
                // The new account must be saved to the settings file in the gateway's folder.
                Assert.Contains("\"dispatcher\"", File.ReadAllText(Path.Combine(gateway.Dir, "ServerSettings.cfg")));
                Assert.Null(nonAdmin.Wait<GetGatewaySettingsMsg>(500));
                // A zero wait is enough here, as the wait before it already gave the refused
                // requests time.
                Assert.Null(nonAdmin.Wait<ServerReplyMsg>(0));

                using (var dispatcher = new GatewaySession())
                {
                    Assert.Equal(LOGIN_REPLY.DEMO_SUCCESSFUL, dispatcher.Login(LICENSE_TYPE.SOLO, "dispatcher", "pw", 5, "").response);
                    dispatcher.Connection.SendObject(new ChangePasswordMsg("wrong", "pw2"));
                    Assert.Equal(SERVER_REPLY.FAILED, dispatcher.Wait<ServerReplyMsg>().reply);
                    // Clearing drops the FAILED reply, which would otherwise match the next Wait.
                    dispatcher.Clear();
                    dispatcher.Connection.SendObject(new ChangePasswordMsg("pw", "pw2"));
                    Assert.Equal(SERVER_REPLY.SUCCESS, dispatcher.Wait<ServerReplyMsg>().reply);
                }
                // The old password must no longer log in.
                using (var old = new GatewaySession())
                    Assert.NotEqual(LOGIN_REPLY.DEMO_SUCCESSFUL, old.Login(LICENSE_TYPE.SOLO, "dispatcher", "pw", 5, "").response);
                using (var dispatcher = new GatewaySession())
                {
                    var reply = dispatcher.Login(LICENSE_TYPE.SOLO, "dispatcher", "pw2", 5, "");
                    Assert.Equal(LOGIN_REPLY.DEMO_SUCCESSFUL, reply.response);
                    // reply.user identifies the dispatcher's session for the admin's disconnect
                    // request.
                    admin.Connection.SendObject(new DisconnectClientMsg(reply.user));
                    Assert.True(Net.WaitFor(() => dispatcher.Connection.Closed, 5000), "not disconnected");
                }
            }
        }
    }

    /// <summary>
    /// A radio's text part that the test drives: sends fail (false) while Fail is set, and an ack follows
    /// a private send only while Ack is set.
    /// </summary>
    class FakeTextMsg : EmptyTextMsg, IRadioTextMsg
    {
        /// <summary>
        /// Locked on each use, as sends arrive from the queue's side while the test reads the list.
        /// </summary>
        public readonly List<string> Sent = new List<string>();
        public bool Fail, Ack;
        /// <summary>
        /// Ids start at 1 and increase by one for each private send that is not failed.
        /// </summary>
        ushort next;
        /// <summary>
        /// The class lists IRadioTextMsg again, so the interface's event maps to this declaration
        /// rather than the base one. The ack raised in the send reaches handlers added through the
        /// interface.
        /// </summary>
        public new event OnReceiveTextMessageAckDel OnReceiveTextMessageAck;

        bool IRadioTextMsg.SendPrivateTextMessage(uint privateId, string text, out ushort tmsId)
        {
            // A failed send records nothing and returns id 0.
            if (Fail)
            {
                tmsId = 0;
                return false;
            }
            tmsId = ++next;
            lock (Sent) Sent.Add(text);
            // An out parameter cannot be captured in a lambda, so the id is copied to a local
            // first.
            ushort id = tmsId;
            // The ack comes 200 ms later on a pool thread, after the send has returned its id.
            if (Ack)
                ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(200); OnReceiveTextMessageAck(true, new RadioId(privateId, RadioIdType.Private, RadioIdDisplayType.Dec), id); });
            return true;
        }

        /// <summary>
        /// Group sends return no id and raise no ack; they are only recorded.
        /// </summary>
        void IRadioTextMsg.SendGroupTextMessage(uint groupId, string text)
        {
            lock (Sent) Sent.Add(text);
        }
    }

    /// <summary>
    /// TextMsg is redeclared with new, and IRadio is listed again, so reading TextMsg through
    /// IRadio gives the FakeTextMsg passed in.
    /// </summary>
    class TextRadio : EmptyRadio, IRadio
    {
        public TextRadio(FakeTextMsg text) : base(new PCMAudioFormat(11025, 16, AudioFormatCompression.NONE)) { TextMsg = text; }
        public new IRadioTextMsg TextMsg { get; private set; }
    }

    public class TextQueueTests
    {
        /// <summary>
        /// Each queue gets its own radio and its own state list. Status updates can arrive on other
        /// threads, so the list is locked.
        /// </summary>
        static TextMessageManager Queue(FakeTextMsg text, List<Tuple<ushort, GwTMSSStatus>> states)
        {
            var radio = new ProxyRadio(new TextRadio(text), new DemoDataGpsAdapter(new EmptyGps(), new DemoDataGpsAdapter.RadioPathAndId[0]));
            var queue = new TextMessageManager(radio);
            queue.TmsStatusUpdate += (msg, id, retry, status, client) => { lock (states) states.Add(Tuple.Create(id, status)); };
            return queue;
        }

        /// <summary>
        /// A default due time is DateTime.MinValue, so the text is already due.
        /// </summary>
        static QueuedTMS Text(User to, string text, DateTime due = default(DateTime))
        {
            return new QueuedTMS(to, User.CreateClientId(1, "tester"), text, due, 0);
        }

        static bool Reached(List<Tuple<ushort, GwTMSSStatus>> states, GwTMSSStatus status, int ms)
        {
            return Net.WaitFor(() => { lock (states) return states.Any(s => s.Item2 == status); }, ms);
        }

        [Fact]
        public void GroupTextsGoFirstFailedSendsAreTriedThreeTimesUnackedTextsTimeOut()
        {
            var ordered = new FakeTextMsg { Ack = true };
            var orderedStates = new List<Tuple<ushort, GwTMSSStatus>>();
            var failing = new FakeTextMsg { Fail = true };
            var failingStates = new List<Tuple<ushort, GwTMSSStatus>>();
            var silent = new FakeTextMsg();
            var silentStates = new List<Tuple<ushort, GwTMSSStatus>>();
            using (var queue = Queue(ordered, orderedStates))
            using (var failQueue = Queue(failing, failingStates))
            using (var silentQueue = Queue(silent, silentStates))
            {
                var radio = User.CreateRadioId(XCMP_CALLCTRL_REMOTE_ADDR_TYPE.RADIO, 101, "");
                failQueue.AddMessage(Text(radio, "never"));
                silentQueue.AddMessage(Text(radio, "unheard"));
                // Due together, the group text goes before the private one queued before it (the
                // queue sends to MotoTrbo users only).
                var due = DateTime.UtcNow.AddSeconds(1);
                // Both texts are due together 1 s ahead, so both are queued before either is sent.
                queue.AddMessage(Text(radio, "private", due));
                var group = User.CreateGroupId(5, "");
                // Without this flag the group would not count as a MotoTrbo user, and the queue
                // would not send to it.
                group.isMototrboRadio = true;
                queue.AddMessage(Text(group, "group", due));
                Assert.True(Net.WaitFor(() => { lock (ordered.Sent) return ordered.Sent.Count == 2; }, 15000));
                // Assert.Equal compares the list and the array element by element, so the order is
                // what is checked.
                Assert.Equal(new[] { "group", "private" }, ordered.Sent);
                // Both succeed: the group text once sent, the private one once acked.
                Assert.True(Net.WaitFor(() => { lock (orderedStates) return orderedStates.Count(s => s.Item2 == GwTMSSStatus.tmsstSuccess) == 2; }, 5000));

                // No ack within 10 s.
                Assert.True(Reached(silentStates, GwTMSSStatus.tmsstWaitingAck, 10000));
                // With no ack, the text moves from waiting to the ack timeout, and success must
                // never be reported.
                Assert.True(Reached(silentStates, GwTMSSStatus.tmsstFailAckTimeout, 15000));
                Assert.DoesNotContain(silentStates, s => s.Item2 == GwTMSSStatus.tmsstSuccess);

                // Three tries, 15 s apart, then the failure.
                Assert.True(Reached(failingStates, GwTMSSStatus.tmsstFail, 60000));
                // Each try reports tmsstSending once, so the count of those states equals the
                // number of tries.
                Assert.Equal(3, failingStates.Count(s => s.Item2 == GwTMSSStatus.tmsstSending));
            }
        }
    }
}
