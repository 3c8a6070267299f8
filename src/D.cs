using System.Text;
using UnityEngine;

/// <summary>
/// Logging shortcuts that build rich-text messages for the Unity console.
/// </summary>
public class D
{
    //Send a pretty message to the Console
    public static void Log(params object[] aArgs)
    {
        Pretty(aArgs).Log();
    }

    public static void Bold(params object[] aArgs)
    {
        Pretty(aArgs).Bold.Log();
    }

    public static void Warning(params object[] aArgs)
    {
        Pretty(aArgs).Warning();
    }

    public static void Error(params object[] aArgs)
    {
        Pretty(aArgs).Error();
    } 

    /// <summary>
    /// Returns a builder so style calls can be chained before logging.
    /// </summary>
    public static LogPrettifier Pretty(params object[] arguments)
    {
        return new LogPrettifier (arguments);
    }

    //LogPrettifier Class - it makes the Debug.Log text prettier and more readable
    public class LogPrettifier
    {
        //StringBuilder to add all the modifiers
        private StringBuilder builder = new StringBuilder();

        //Constructor
        public LogPrettifier(params object[] arguments)
        {
            builder.Append(ToText(arguments));
        }

        //Log
        public void Log() { Debug.Log(builder.ToString()); }

        //Warning Log
        public void Warning() { Debug.LogWarning(builder.ToString()); }

        //Error Log
        public void Error() { Debug.LogError(builder.ToString()); }

        //Bold
        public LogPrettifier Bold { get { return Brackets("<b>", "</b>"); } }

        //Italic
        public LogPrettifier Italic { get { return Brackets("<i>", "</i>"); } }

        //Size
        public LogPrettifier Size(string size) { return Brackets("<size=" + size + ">", "</size>"); }

        //Color
        public LogPrettifier Color(string color) { return Brackets("<color="+color+">", "</color>"); }

        //Red
        public LogPrettifier Red { get { return Color("red"); } }

        //Yellow
        public LogPrettifier Yellow { get { return Color("yellow"); } }

        //Blue
        public LogPrettifier Blue { get { return Color("blue"); } }

        //Green
        public LogPrettifier Green { get { return Color("green"); } }

        //Add a text before and after the Log StringBuilder
        public LogPrettifier Brackets(string before, string after)
        {
            // Each call wraps the whole text, so the last call becomes the outermost tag.
            builder.Insert(0, before).Append(after);
            return this;
        }

        //To String
        public new string ToString()
        {
            return builder.ToString();
        }

        //Convert an object array to a string
        private string ToText(params object[] arguments)
        {
            //Get string using brackets (lookfor "{}" in the first argument)
            string result = null;
            // Treated as a format string only if the number of "{...}" pairs equals the number of
            // remaining arguments.
            if (arguments[0] is string)
            {
                if (CountOfBrackets((string)arguments[0]) == arguments.Length - 1)
                {
                    object[] newArguments = new object[arguments.Length - 1];
                    for (int i = 1, c = arguments.Length; i < c; i++ )
                        newArguments[i - 1] = arguments[i];
                    // For example, ("{0} hp {1}", 5, 3) gives "5 hp 3".
                    result = string.Format((string)arguments[0], newArguments);
                }
            }
            //Otherwise join all arguments separated by spaces
            if (result == null)
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0, c = arguments.Length; i < c; i++)
                {
                    if (arguments[i] == null)
                    {
                        // Null arguments are written as "Null" so they show up in the output.
                        builder.Append("Null ");
                        continue;
                    }
                    builder.Append(arguments[i].ToString());
                    // Leaves a trailing space after the last argument.
                    builder.Append(" ");
                }
                result = builder.ToString();
            }

            return result;
        }

        //Count how many brackers we have, checking if pretty ones are in fact used or not
        private int CountOfBrackets(string text)
        {
            int count = 0;
            // A brace pair is counted only when '}' follows an opening '{'. An escaped "{{}}"
            // counts once, which can make the format call throw.
            bool opened = false;
            for (int i = 0, c = text.Length; i < c; i++)
            {
                if (text[i] == '{')
                {
                    opened = true;
                    continue;
                }
                if (text[i] == '}')
                {
                    if (opened)
                    {
                        count++;
                        opened = false;
                    }
                }
            }

            return count;
        }
    }
}
