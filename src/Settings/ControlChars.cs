/*
 * Named constants for control and quote characters; CrLf and NewLine are both the fixed "\r\n"
 * pair rather than Environment.NewLine.
 */
namespace odct.Settings
{
    public class ControlChars
    {
        public const string CrLf = "\r\n";
        public const string NewLine = "\r\n";

        public const char Cr = '\r';
        public const char Lf = '\n';
        public const char Back = '\b';
        public const char FormFeed = '\f';
        public const char Tab = '\t';
        public const char VerticalTab = '\v';
        public const char NullChar = '\0';
        public const char Quote = '"';
    }
}
