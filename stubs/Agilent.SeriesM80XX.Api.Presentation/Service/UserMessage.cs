// Stands in for the host API's Agilent.SeriesM80XX.Api.Presentation.Service.UserMessage (not served):
// messages and two-button questions to the user. Every message goes to the host log; where WPF is
// there and the session is interactive it is also shown in a window. Without a window a question
// is answered with the second button, Two, which callers use for the non-destructive choice.
using System;
using System.Runtime.CompilerServices;
using Agilent.SeriesM80XX.Api.Logging;

namespace Agilent.SeriesM80XX.Api.Presentation.Service
{
    public static class UserMessage
    {
        private static bool CanShow
        {
            get
            {
                return Environment.UserInteractive && Type.GetType("System.Windows.Window, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") != null;
            }
        }

        private static void Log(string caption, string text, UserMessageIcon icon)
        {
            string entry = caption + ": " + text;
            if (icon == UserMessageIcon.Error) LogManager.GetLogger().Error(entry);
            else if (icon == UserMessageIcon.Warning) LogManager.GetLogger().Warning(entry);
            else LogManager.GetLogger().Info(entry);
        }

        public static void Show(string caption, string text, UserMessageIcon icon)
        {
            Log(caption, text, icon);
            if (CanShow) MessageWindow.Ask(caption, text, "OK", null);
        }

        public static UserResponse GetResponse(string caption, string text, string buttonOne, string buttonTwo, UserMessageIcon icon)
        {
            Log(caption, text + " [" + buttonOne + " / " + buttonTwo + "]", icon);
            return CanShow && MessageWindow.Ask(caption, text, buttonOne, buttonTwo) ? UserResponse.One : UserResponse.Two;
        }
    }
}
