/*
 * Carries one chat message with sender and receiver ids and names; IsSender and IsReceiver are
 * separate flags, and MsgCount is text.
 */
namespace Photographer.Models
{
    public class ChatList
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public bool IsReceiver { get; set; }
        public bool IsSender { get; set; }
        public string SenderId { get; set; }
        public string SenderName { get; set; }
        public string ReceiverId { get; set; }
        public string ReceiverName { get; set; }
        public string MsgCount { get; set; }
    }
}
