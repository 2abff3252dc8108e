/*
 * Prints timestamped, color-coded messages to the console and filters them by a minimum level
 * chosen at construction. Each static Write method prints through sendMessage with its own prefix
 * and color. The Messenger overrides call them only when the configured level is at or below the
 * message's level, comparing enum values in declaration order, and errors bypass the filter.
 */
using System;

namespace odct
{
    /// <summary>
    /// Declaration order sets the filter order: debug &lt; info &lt; warning &lt; error.
    /// </summary>
    public enum messageLevels { debug, info, warning, error }

    public class ConsoleUI
        : Messenger
    {
        private messageLevels level = messageLevels.warning;

        public ConsoleUI(messageLevels ml)
        {
            level = ml;
        }

        /// <summary>
        /// The color is reset after each line so later console output goes back to the default
        /// color.
        /// </summary>
        private static void sendMessage(string message, string prefix, ConsoleColor color)
        {
            Console.ForegroundColor = color;
            Console.WriteLine(string.Format("{0} - {1} - {2}", timeNow(), prefix, message));
            Console.ResetColor();
        }

        public static void WriteDebug(string message)
        {
            sendMessage(message, "Debug", ConsoleColor.Cyan);
        }

        public static void WriteInfo(string message)
        {
            sendMessage(message, "Info", ConsoleColor.White);
        }

        public static void WriteWarning(string message)
        {
            sendMessage(message, "Warning", ConsoleColor.Yellow);
        }

        public static void WriteError(string message)
        {
            sendMessage(message, "Error", ConsoleColor.Red);
        }
        /// <summary>
        /// Example: with level info, the test info &lt;= debug is false, so debug text is dropped
        /// while sendInfo still prints.
        /// </summary>
        public override void sendDebug(string message)
        {
            if (level <= messageLevels.debug)
            {
                WriteDebug(message);
            }
        }

        public override void sendInfo(string message)
        {
            if (level <= messageLevels.info)
            {
                WriteInfo(message);
            }
        }
        public override void sendWarning(string message)
        {
            if (level <= messageLevels.warning)
            {
                WriteWarning(message);
            }
        }

        /// <summary>
        /// Errors are printed at every level.
        /// </summary>
        public override void sendError(string message)
        {
            WriteError(message);
        }
    }
}
