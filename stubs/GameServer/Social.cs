// Stand-in for the game's server (stubs/GameServer): friends, user and reward messages, system messages and
// headlines, feedback, chat (notify 20 in a room, 53 in the lobby).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer;

public partial class Server
{
    /// <summary>Feedback the players sent (a real server would store it for the staff).</summary>
    public readonly List<(int userId, int type, string content)> Feedbacks = new();

    [Setup(0)]
    void SetupSocial()
    {
        Handlers[Req.GetFriends] = (c, r) => Reply(c, Req.GetFriends, RC.OK, new
        {
            friends = c.User.Friends.Where(Users.ContainsKey).Select(id => UserData(Users[id])).OrderBy(d => (string)d["displayName"]).ToList()
        });
        Handlers[Req.AddFriend] = (c, r) =>
        {
            int id = r.Int("friendId");
            if (!Users.TryGetValue(id, out var f)) { Reply(c, Req.AddFriend, RC.USER_NOT_FOUND, null); return; }
            if (f == c.User) { Reply(c, Req.AddFriend, RC.BAD_REQUEST, null); return; }
            c.User.Friends.Add(id);
            f.Friends.Add(c.User.Id);
            Reply(c, Req.AddFriend, RC.OK, null);
        };
        Handlers[Req.DeleteFriend] = (c, r) =>
        {
            int id = r.Int("friendId");
            if (!c.User.Friends.Remove(id)) { Reply(c, Req.DeleteFriend, RC.NOT_FOUND, null); return; }
            if (Users.TryGetValue(id, out var f)) f.Friends.Remove(c.User.Id);
            Reply(c, Req.DeleteFriend, RC.OK, null);
        };

        Handlers[Req.GetMessages] = (c, r) =>
        {
            int status = r.Int("status", -1), page = Math.Max(0, r.Int("page", 0)), size = (int)Setting("MESSAGES_PAGE", 20);
            var list = c.User.Messages.Where(m => status < 0 || m.Status == status).OrderByDescending(m => m.Id).Skip(page * size).Take(size);
            Reply(c, Req.GetMessages, RC.OK, new { messages = list.Select(MessageData).ToList() });
        };
        Handlers[Req.ReadMessage] = (c, r) =>
        {
            var m = c.User.Messages.FirstOrDefault(x => x.Id == r.Int("msgId"));
            if (m == null) { Reply(c, Req.ReadMessage, RC.NOT_FOUND, null); return; }
            if (m.Type == Msg.USER) m.Status = Msg.READ;
            Reply(c, Req.ReadMessage, RC.OK, new { message = MessageData(m) });
        };
        Handlers[Req.DeleteMessages] = (c, r) =>
        {
            var ids = (r.Str("msgIds") ?? "").Split(new[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => int.TryParse(x, out var i) ? i : -1).ToHashSet();
            int n = c.User.Messages.RemoveAll(m => ids.Contains(m.Id));
            Reply(c, Req.DeleteMessages, n > 0 ? RC.OK : RC.NOT_FOUND, null);
        };
        Handlers[Req.SendMessage] = (c, r) =>
        {
            string title = (r.Str("title") ?? "").Trim(), text = (r.Str("message", "content") ?? "").Trim();
            if (!Users.TryGetValue(r.Int("userId"), out var to)) { Reply(c, Req.SendMessage, RC.USER_NOT_FOUND, null); return; }
            if (title.Length == 0 || text.Length == 0) { Reply(c, Req.SendMessage, RC.BAD_REQUEST, null); return; }
            AddMessage(to, new Msg { Type = Msg.USER, SenderId = c.User.Id, SenderName = c.User.DisplayName, SenderAvatar = c.User.Avatar, Title = title, Content = text });
            Reply(c, Req.SendMessage, RC.OK, null);
        };

        Handlers[Req.SystemMessage] = (c, r) =>
        {
            int type = r.Int("type", -1);
            var list = Data.system_messages.Where(m => type < 0 || m.type == type).OrderByDescending(m => m.createdDate).ThenBy(m => m.id);
            Reply(c, Req.SystemMessage, RC.OK, new
            {
                messages = list.Select(m => new { m.title, m.content, m.contentDisplayType, contentData = m.contentData ?? "", createdDate = m.createdDate ?? "" }).ToList()
            });
        };

        Handlers[Req.Feedback] = (c, r) =>
        {
            string text = (r.Str("content") ?? "").Trim();
            if (text.Length == 0) { Reply(c, Req.Feedback, RC.BAD_REQUEST, null); return; }
            Feedbacks.Add((c.User.Id, r.Int("type"), text));
            Trace($"feedback from {c.User.Id}: {text}");
            Reply(c, Req.Feedback, RC.OK, null);
        };

        Handlers[Req.Chat] = (c, r) => OnChat(c, Req.Chat, r);
    }

    object MessageData(Msg m) => new Dictionary<string, object>
    {
        ["id"] = m.Id, ["type"] = m.Type, ["status"] = m.Status, ["senderId"] = m.SenderId, ["senderName"] = m.SenderName,
        ["senderAvatar"] = m.SenderAvatar, ["title"] = m.Title, ["content"] = m.Content, ["value"] = m.Value,
        ["createdDate"] = m.Created.ToString("dd/MM/yyyy HH:mm"),
    };

    /// <summary>Claims reward messages (claimRequest type 1; value = message id or "all"): koin to the user.</summary>
    void ClaimMessages(Client c, int type, string value)
    {
        var u = c.User;
        List<Msg> list;
        if (value == "all") list = u.Messages.Where(m => m.Type == Msg.REWARD && m.Status == Msg.UNREAD).ToList();
        else
        {
            var m = int.TryParse(value, out var id) ? u.Messages.FirstOrDefault(x => x.Id == id && x.Type == Msg.REWARD) : null;
            if (m == null) { Reply(c, type, RC.CLAIM_FAIL, null); return; }
            if (m.Status == Msg.READ) { Reply(c, type, RC.ALREADY_CLAIMED, null); return; }
            list = new List<Msg> { m };
        }
        if (list.Count == 0) { Reply(c, type, RC.CLAIM_FAIL, null); return; }
        foreach (var m in list)
        {
            m.Status = Msg.READ;
            ChangeBalance(u, 0, m.Value);
        }
        Reply(c, type, RC.OK, new { koin = list.Sum(m => (long)m.Value), gold = 0 });
    }

    /// <summary>Chat {roomId, message, toUserId, toUserName}: with the id of the user's room the players there get
    /// notify 20 (RootChatData); with roomId 0 (world chat) every player not at a table gets notify 53 (RootWorldChat).</summary>
    void OnChat(Client c, int type, JsonElement r)
    {
        var u = c.User;
        string text = (r.Str("message", "msg", "content", "text") ?? "").Trim();
        if (text.Length == 0) { Reply(c, type, RC.BAD_REQUEST, null); return; }
        if (text.Length > 200) text = text[..200];
        int roomId = r.Int("roomId", 0);
        Reply(c, type, RC.OK, null);
        if (u.Room != null && roomId == u.Room.Id)
            Broadcast(u.Room, 20, new { userId = u.Id, userName = u.DisplayName, message = text });
        else
            foreach (var o in Users.Values.Where(x => x.Online && x.Room == null).ToList())
                Notify(o, 53, new { user = UserData(u), message = text });
    }
}
