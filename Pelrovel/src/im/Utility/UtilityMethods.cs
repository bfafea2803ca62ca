/*
 * Turns hotkey text such as "Ctrl+Alt+K" into a list of Keys, one per part in the order written.
 * SettingView passes the result to MainWindow's hotkey setters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelrovel.im.Utility
{
    public static class UtilityMethods
    {

        public static List<Keys> GetKeys(string keys)
        {
            var sb = new List<Keys>();
            var keyStrings = new string[] { };

            if (keys != null)
            {
                keyStrings = keys.Split(new[] { '+' });
            }

            foreach (var key in keyStrings)
            {
                // Blank parts are skipped. A null text therefore gives an empty list, and "Ctrl+"
                // gives only Keys.Control.
                if (string.IsNullOrWhiteSpace(key)) continue;
                var keyLower = key.ToLower();
                switch (keyLower)
                {
                    case "shift":
                        sb.Add(Keys.Shift);
                        break;

                    case "alt":
                        sb.Add(Keys.Alt);
                        break;

                    case "ctrl":
                        sb.Add(Keys.Control);
                        break;

                    default:
                        // Any other part is parsed as a Keys name, ignoring case, so "k" gives
                        // Keys.K. A name that is not in Keys makes Enum.Parse throw.
                        sb.Add((Keys)Enum.Parse(typeof(Keys), key, true));
                        break;
                }
            }
            return sb;
        }
    }
}
