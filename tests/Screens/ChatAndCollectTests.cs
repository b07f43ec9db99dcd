/*
 * Drives the favourites and chat screens through a Stage that starts the app with its Unity UI, so
 * each check runs against real screen objects and the text the app writes. The favourites test
 * adds a work through the bridge and waits for its static callback. It then opens the collect tab
 * and uses long and short presses on a grid item to delete one work and open another. The chat
 * test opens a conversation with a Player verb and fakes the messaging SDK's callbacks by sending
 * messages to its GameObject. Each test checks the bubbles and the conversation row that result.
 */
using Oblavel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    // F12 favourite works, F13 chat with a designer.
    public class ChatAndCollectTests
    {
        [Fact]
        public void F12_LongPressDeletesAWorkShortPressOpensOne()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                s.LogIn();
                // The handler is attached before the call so a fast reply is not missed; it is
                // detached at once because the event is static and would otherwise outlive this
                // Stage.
                bool added = false;
                OnAddFavourDesign add = (a, b, c, d) => added = true;
                TbServerBridge._onAddFavourDesign += add;
                s.Bridge.Tb_AddFavourDesign("32");
                Assert.True(s.Until(() => added));
                TbServerBridge._onAddFavourDesign -= add;
                App.Tab(app, "CollectBtn").GetComponent<Toggle>().isOn = true;
                Transform grid = app.Collect.Find("Grid");
                // Two rows are expected: work 31, shown first with its designer and counts, and
                // the 32 just added, which is the row left after the delete below.
                Assert.True(s.Until(() => grid.childCount == 2));
                CollectWorksItemUI item = grid.GetChild(0).GetComponent<CollectWorksItemUI>();
                Assert.Equal("31", item.WorkID);
                Assert.Equal("Warm oak living", Stage.TextOf(item.transform, "Designer"));
                Assert.Equal("120", Stage.TextOf(item.transform, "CollectAndSeeNum"));

                // A null EventSystem is enough because the item's pointer handlers are called
                // directly.
                PointerEventData press = new PointerEventData(null);
                GameObject delete = item.transform.Find("DeleteBtn").gameObject;
                // The delete button is hidden first, so seeing it active after the hold proves the
                // long press showed it.
                delete.SetActive(false);
                item.OnPointerDown(press);
                // Holding for 70 frames counts as a long press; the 5-frame hold further down
                // counts as a tap that opens the work.
                s.Frames(70);
                Assert.True(delete.activeSelf);
                item.OnPointerUp(press);
                Stage.Click(item.transform, "DeleteBtn");
                Assert.True(s.Until(() => grid.childCount == 1));

                CollectWorksItemUI other = grid.GetChild(0).GetComponent<CollectWorksItemUI>();
                string requested = null;
                EditOption edit = EditOption.CanEdit;
                // edit starts as CanEdit, so reading View afterwards proves the handler ran and
                // received the view-only option.
                On_Load3DScene_Requested seen = (id, o, e, c, h) => { requested = id; edit = e; };
                TbServerBridge._on_Load3DScene_Requested += seen;
                other.OnPointerDown(press);
                s.Frames(5);
                other.OnPointerUp(press);
                // The handler is detached right after OnPointerUp, so the load request must be
                // raised during that call.
                TbServerBridge._on_Load3DScene_Requested -= seen;
                Assert.Equal("32", requested);
                Assert.Equal(EditOption.View, edit);
            }
        }

        [Fact]
        public void F13_ChatShowsHistorySentAndReceivedBubbles()
        {
            using (Stage s = new Stage())
            {
                App app = new App(s);
                s.LogIn();
                App.Tab(app, "MessageBtn").GetComponent<Toggle>().isOn = true;
                Transform chat = app.Message.Find("MessageChatPanel");
                Transform view = chat.Find("ChatViewGrid");
                // The Player verb opens the chat with contact 2; its history already holds two
                // bubbles, the second being the greeting.
                s.Run("chatwith 2");
                Assert.True(s.Until(() => chat.gameObject.activeSelf));
                Assert.Equal("Chen Jing", Stage.TextOf(chat, "TopBg/Name"));
                Assert.Equal(2, view.childCount);
                Assert.Equal("您好，请问有什么能够帮到您", Stage.TextOf(view.GetChild(1), "MessageBg/Text"));

                // An empty input is refused with a tip in the output.
                Stage.Click(chat, "MessageInput/SendBtn");
                Assert.Contains("不可发送空消息", s.Output);
                Stage.Enter(chat, "MessageInput", "想看看客厅方案");
                Stage.Click(chat, "MessageInput/SendBtn");
                Assert.Contains("SendTxtMessageTo(\"h0_Chen Jing\", \"0\", \"想看看客厅方案\")", s.Output);
                // Fakes the SDK's send-done callback with a pipe-separated payload; after it the
                // sent text is the third bubble and the input is cleared.
                GameObject.Find("OblavelEMObject").SendMessage("OnSendTxtMsgDone", "0|0|ok");
                Assert.Equal(3, view.childCount);
                Assert.Equal("想看看客厅方案", Stage.TextOf(view.GetChild(2), "MessageBg/Text"));
                Assert.Equal("", chat.Find("MessageInput").GetComponent<InputField>().text);
                // The main panel keeps one row for this contact, and its LastMsg follows the
                // newest message in either direction.
                Transform rows = app.Message.Find("MessageMainPanel/Grid");
                Assert.Equal(1, rows.childCount);
                Assert.Equal("想看看客厅方案", Stage.TextOf(rows.GetChild(0), "LastMsg"));

                // An incoming event with Direct 1 and a txt: body whose text is quoted; the bubble
                // shows the text without the prefix and quotes.
                GameObject.Find("OblavelEMObject").SendMessage("OnEmNotifierEvent", "{\"EventType\":\"0\",\"EmMsgData\":{\"UserName\":\"h0_13800000001\","
                    + "\"From\":\"Chen Jing\",\"To\":\"h0_13800000001\",\"MsgId\":\"7\",\"IsAcked\":\"false\",\"IsDelivered\":\"true\",\"Progress\":\"0\","
                    + "\"ChatType\":\"0\",\"Type\":\"0\",\"Status\":\"0\",\"Direct\":\"1\",\"MsgBody\":\"txt:\\\"好的，马上发您\\\"\",\"MsgTime\":\"2024-05-01 10:00:00\"}}");
                Assert.Equal(4, view.childCount);
                Assert.Equal("好的，马上发您", Stage.TextOf(view.GetChild(3), "MessageBg/Text"));
                Assert.Equal("好的，马上发您", Stage.TextOf(rows.GetChild(0), "LastMsg"));

                // The text is expected to be capped at 600 wide and its background kept at text
                // size plus 50 each way: 900x40 gives 600x40 text and a 650x90 background.
                RectTransform text = (RectTransform)view.GetChild(3).Find("MessageBg/Text");
                text.sizeDelta = new Vector2(900, 40);
                Assert.Equal(600, text.sizeDelta.x);
                Assert.Equal(new Vector2(650, 90), ((RectTransform)text.parent).sizeDelta);
                Assert.Equal(ContentSizeFitter.FitMode.Unconstrained, text.GetComponent<ContentSizeFitter>().horizontalFit);

                // Popping back and reopening from the row rebuilds the chat from history, still
                // four bubbles in send order.
                ApplicationUiTool.Singleton.PanelPop();
                Assert.True(app.Message.Find("MessageMainPanel").gameObject.activeSelf);
                rows.GetChild(0).GetComponent<Button>().onClick.Invoke();
                s.Frames(1);
                Assert.Equal(4, view.childCount);
                Assert.Equal("想看看客厅方案", Stage.TextOf(view.GetChild(2), "MessageBg/Text"));
            }
        }
    }
}
