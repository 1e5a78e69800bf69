/*
 * Text helpers for console output and user input: multicoloured and emoji-aware writing, SHA-256
 * hashing, ordinal suffixes, and a word list used to reject or mask input. BadWords has no initial
 * value and must be assigned before Validate or Filter runs. Both of those compare
 * case-insensitively.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System;

namespace ZenlaLor
{
    internal class StringTools
    {
        public static string Title = @"
$$$$$$$\  $$\                                                                                
$$  __$$\ \__|                                                                               
$$ |  $$ |$$\  $$$$$$$\                                                                      
$$ |  $$ |$$ |$$  _____|$$$$$$\                                                              
$$ |  $$ |$$ |\$$$$$$\  \______|                                                             
$$ |  $$ |$$ | \____$$\                                                                      
$$$$$$$  |$$ |$$$$$$$  |                                                                     
\_______/ \__|\_______/                                                                      
 $$$$$$\            $$\                     $$\              $$\     $$\                     
$$  __$$\           \__|                    $$ |             $$ |    \__|                    
$$ /  $$ | $$$$$$\  $$\  $$$$$$\  $$$$$$$\$$$$$$\   $$$$$$\$$$$$$\   $$\  $$$$$$\  $$$$$$$\  
$$ |  $$ |$$  __$$\ $$ |$$  __$$\ $$  __$$\_$$  _|  \____$$\_$$  _|  $$ |$$  __$$\ $$  __$$\ 
$$ |  $$ |$$ |  \__|$$ |$$$$$$$$ |$$ |  $$ |$$ |    $$$$$$$ |$$ |    $$ |$$ /  $$ |$$ |  $$ |
$$ |  $$ |$$ |      $$ |$$   ____|$$ |  $$ |$$ |$$\$$  __$$ |$$ |$$\ $$ |$$ |  $$ |$$ |  $$ |
 $$$$$$  |$$ |      $$ |\$$$$$$$\ $$ |  $$ |\$$$$  \$$$$$$$ |\$$$$  |$$ |\$$$$$$  |$$ |  $$ |
 \______/ \__|      \__| \_______|\__|  \__| \____/ \_______| \____/ \__| \______/ \__|  \__|
                                                                                             
                                                                                             
                                                                                             
";

        public static string[] BadWords;

        /// <summary>
        /// Each character gets a random colour from 1 to 14, so never Black (0) or White (15).
        /// Afterwards the foreground is set to DarkMagenta.
        /// </summary>
        public static void WriteColored(string msg)
        {
            Random random = new Random();

            for (int i = 0; i < msg.Length; i++)
            {
                Console.ForegroundColor = (ConsoleColor)random.Next(1, 15);
                Console.Write(msg[i]);
            }

            Console.ForegroundColor = ConsoleColor.DarkMagenta;
        }

        /// <summary>
        /// On Windows builds below 22631, or when ShowEmojis is off, removes every character
        /// outside the regex's ASCII set before writing. This drops emoji and any other non-ASCII
        /// text.
        /// </summary>
        public static void WriteEmojiLine(string Message)
        {
            if 
                (
                    ((Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Build < 22631)) 
                    ||
                    !Config.GetBool("ShowEmojis")
                )
            {
                Regex rgx = new Regex("[^a-zA-Z0-9 -\\[\\]| \\\\ \\/]");
                 Message = rgx.Replace(Message, "");
            }
            Console.WriteLine(Message);
        }

        /// <summary>
        /// Same filtering as WriteEmojiLine, but writes without a line break.
        /// </summary>
        public static void WriteEmoji(string Message)
        {
            if
                (
                    ((Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Build < 22631))
                    ||
                    !Config.GetBool("ShowEmojis")
                )
            {
                Regex rgx = new Regex("[^a-zA-Z0-9 -\\[\\]| \\\\ \\/]");
                Message = rgx.Replace(Message, "");
            }
            Console.Write(Message);
        }

        /// <summary>
        /// Returns the Base64 form of the SHA-256 digest of the input's UTF-8 bytes. The digest is
        /// 32 bytes, so the result is always 44 characters ending in one '='.
        /// </summary>
        public static string HashString(string input)
        {
            using (HashAlgorithm hash = SHA256.Create())
            {
                return Convert.ToBase64String(hash.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }

        /// <summary>
        /// Rejects input that contains a bad word or is itself part of one. Under the second rule
        /// an empty string fails whenever the list has any entry.
        /// </summary>
        public static bool Validate(string Input)
        {
            if (BadWords.Any(A => Input.ToLower().Contains(A.ToLower())))
            {
                return false;
            }
            if (BadWords.Any(A => A.ToLower().Contains(Input.ToLower())))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Picks an English ordinal suffix for a decimal string. For example, "12" has 12 % 100 in
        /// 10..20 and gets th; "21" ends in 1 and gets st; "30" is above 9 and ends in 0 and gets
        /// th; "0" alone reaches the '0' case and gets "th (?)". Input that int.Parse rejects
        /// throws FormatException.
        /// </summary>
        public static string GetNumEnd(string numString)
        {
            if (int.Parse(numString) % 100 > 9 && int.Parse(numString) % 100 < 21)
            {
                return "th";
            }
            var End = numString[numString.Length - 1];
            if (int.Parse(numString) > 9 && End == '0')
            {
                return "th";
            }
            switch (End)
            {
                case '0':
                    return "th (?)";
                case '1':
                    return "st";
                case '2':
                    return "nd";
                case '3':
                    return "rd";
                default:
                    return "th";
            }
        }

        /// <summary>
        /// Replaces every case-insensitive occurrence of each listed word with one asterisk per
        /// character of that word. Regex.Escape makes the word match literally, so with "abc" in
        /// the list, "xABCd" becomes "x***d".
        /// </summary>
        public static string Filter(string Input)
        {
            string FilteredInput = Input;
            foreach (string word in BadWords!)
            {
                if (FilteredInput.Contains(word, StringComparison.InvariantCultureIgnoreCase))
                {
                    string Stars = "";
                    for (int i = 0; i < word.Length; i++)
                    {
                        Stars += "*";
                    }
                    FilteredInput = Regex.Replace(FilteredInput, Regex.Escape(word), Stars, RegexOptions.IgnoreCase);
                }
            }
            return FilteredInput;
        }
    }

}
