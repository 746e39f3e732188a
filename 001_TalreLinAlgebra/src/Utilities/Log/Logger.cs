using System;

namespace TalreLin.Algebra.Utilities.Log
{
    /// <summary>
    /// Writes messages of its level and above through UnityEngine.Debug, prefixed with the name of
    /// the type it logs for. Messages are string.Format patterns.
    /// </summary>
    public class Logger
    {
        private readonly string name;
        private Level level;

        public Logger(Type type, Level level)
        {
            name = type.Name;
            this.level = level;
        }

        public void SetLevel(Level level)
        {
            this.level = level;
        }

        public void Debug(string message, params object[] args)
        {
            Write(Level.Debug, message, args);
        }

        public void Info(string message, params object[] args)
        {
            Write(Level.Info, message, args);
        }

        public void Error(string message, params object[] args)
        {
            Write(Level.Error, message, args);
        }

        private void Write(Level messageLevel, string message, object[] args)
        {
            // Messages below the logger's level are dropped; levels compare by the enum's numeric
            // order.
            if (messageLevel < level)
                return;
            // Without args the message is used as is, so braces need no escaping. With args it
            // goes through string.Format, which throws FormatException on a malformed pattern.
            var text = name + ": " + (args.Length > 0 ? string.Format(message, args) : message);
            if (messageLevel == Level.Error)
                UnityEngine.Debug.LogError(text);
            else
                UnityEngine.Debug.Log(text);
        }
    }

    public static class LogManager
    {
        public static Logger getLogger(Type type, Level level)
        {
            return new Logger(type, level);
        }
    }
}
