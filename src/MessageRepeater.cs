/*
 * Passes each messenger call on to every messenger in the array given at construction, in array
 * order, so one stream of messages can feed several sinks at once.
 */
using System;

namespace odct
{
    /// <summary>
    /// Messenger that forwards every message to a set of other messengers.
    /// </summary>
    public class MessageRepeater : Messenger
    {
        private Messenger[] messengers;

        public MessageRepeater(Messenger[] m)
        {
            // Only the caller's array reference is kept, so later changes to its elements show
            // through. With a null array every call throws NullReferenceException, and with an
            // empty array every call does nothing.
            messengers = m;
        }

        public override void sendDebug(string message)
        {
            // If one messenger throws, the exception propagates, and the messengers after it in
            // the array never get the message; the same holds for every forwarding method below.
            foreach (Messenger messenger in messengers)
            {
                messenger.sendDebug(message);
            }
        }

        public override void sendInfo(string message)
        {
            foreach (Messenger messenger in messengers)
            {
                messenger.sendInfo(message);
            }
        }

        public override void sendWarning(string message)
        {
            foreach (Messenger messenger in messengers)
            {
                messenger.sendWarning(message);
            }
        }

        public override void sendError(string message)
        {
            foreach (Messenger messenger in messengers)
            {
                messenger.sendError(message);
            }
        }

        public void sendException(Exception e)
        {
            foreach (Messenger messenger in messengers)
            {
                messenger.sendException(e);
            }
        }

        public override void closeMessenger()
        {
            // Closes each messenger in turn, so calling any method after this reaches messengers
            // that are already closed.
            foreach (Messenger messenger in messengers)
            {
                messenger.closeMessenger();
            }
        }

        public override void update(Messenger.updateObject o)
        {
            foreach (Messenger messenger in messengers)
            {
                // The same update object is handed to each messenger in turn.
                messenger.update(o);
            }
        }
    }
}
