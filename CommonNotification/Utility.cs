/*
 * Wraps an object as an event with a single subject and an optional scope.
 */
using garvito.ru.Notification;

namespace CommonNotification {
    public class Utility {
        public static _Event MakeEvent(string type, string subject, object obj, EEventScope scope = default(EEventScope))
        {
            return new _Event(scope, type, new string[] { subject }, obj);
        }
    }
}
