/*
 * Runs a console client for an online community: a home screen, posts, comments, direct messages,
 * profiles, search, settings, feedback and first-time account setup, each drawn with Console calls
 * and fed by HTTP requests through Networking. ShowCommunityHome is the entry point. It loads the
 * community configuration and resolves the stored login identifier to the user's profile id,
 * keeping both in static fields that later screens read, so it has to run before any other screen.
 * Screens pass control by calling the next screen directly instead of returning, and most failures
 * go to FailWithError, which offers a retry through the home screen or an exit to Program.Main.
 * Async network calls are waited on with .Result, so each screen blocks until its data arrives,
 * and shared helpers draw boxed text, key controls and dividers sized to Console.WindowWidth.
 */
using System.Text.Json;
using System.Windows.Forms;
using ZenlaLor.Models;

namespace ZenlaLor;

public static class EQCommunity
{
    /// <summary>
    /// Profile id of the signed-in user, set only after the login lookup in ShowCommunityHome
    /// succeeds. Message, post and profile screens compare sender, recipient and creator ids
    /// against it to decide which options to offer, so it is null until the home screen has run.
    /// </summary>
    private static string LocalSelf;
    /// <summary>
    /// Server-side community settings, fetched again on each home screen load. AllowEntry gates the
    /// home screen, CurrentBannerAlert adds a banner there, and CreatePost reads AllowPosting from
    /// this field without reloading it, so it reflects the last home visit.
    /// </summary>
    private static CommunityConfig Configuration;

    // First time setup logic =>
    public static async void ShowCommunityHome()
    {
        // The method has no await, so despite being async it runs synchronously like the rest;
        // every visit clears the screen and restores magenta text and UTF-8 input before anything
        // is fetched.
        Console.Clear();
        Console.ForegroundColor = ConsoleColor.Magenta;
        Console.InputEncoding = System.Text.Encoding.UTF8;
        Console.WriteLine("Loading...");
        // Check if we are registered to the eq community:
        if (string.IsNullOrEmpty(Config.GetString("EQCommunityLoginIdentifier")))
        {
            // Start setup!
            AccountSetup();
            // AccountSetup leads back into ShowCommunityHome once registration succeeds, so this
            // call must not fall through into the config and login loading below.
            return;
        }

        try
        {
            // Config must be loaded before the AllowEntry check further down and before any screen
            // reads Configuration.
            Configuration = Networking.Get<CommunityConfig>("api/community/config", true).Result;
        }
        catch
        {
            // Any exception from the config request, including one wrapped by .Result, ends here;
            // the short label is shown on the error screen, which offers a retry or a way out.
            FailWithError("code claw");
            return;
        }

        CommunityProfile us;
        // If we get here, we were setup or servers wiped us.
        try
        {
            // GetLogin turns a null response into a placeholder profile whose ProfileId is
            // "error", so a missing account is found by that id, while network exceptions still
            // reach the catch below.
            us = GetLogin(Config.GetString("EQCommunityLoginIdentifier")).Result;
            if (us.ProfileId == "error")
            {
                Console.Clear();
                UiTools.WriteTitle();
                Console.ForegroundColor = ConsoleColor.Magenta;
                Console.WriteLine("Sorry! You're EpicQuest launcher account seems to be lost, what would you like to do?");
                WriteControls(new Dictionary<string, string>
                {
                    { "N", "Create a new profile ✨ " },
                    { "R", "Retry 🔄️ " },
                    { "B", "Exit EQ Community 👈 " }
                });
                // Matches on Key, so case does not matter. Only N and B are handled specially; R
                // and every other key reload the home screen, which repeats the config and login
                // lookups.
                switch (UiTools.InputBox().Key)
                {
                    case ConsoleKey.B:
                        Program.Main([]);
                        return;
                    case ConsoleKey.N:
                        // Clearing the stored identifier makes the recursive call take the
                        // IsNullOrEmpty branch at the top, so the user goes through AccountSetup
                        // and registers a fresh profile.
                        Config.SetString("EQCommunityLoginIdentifier", "");
                        ShowCommunityHome();
                        return;
                    default:
                        ShowCommunityHome();
                        return;
                }
            }
            // From here on LocalSelf holds the resolved id, which the settings, message, profile,
            // post and moderation screens all rely on.
            LocalSelf = us.ProfileId;
            Console.Clear();
            Console.WriteLine();
            // Write rather than WriteLine, so the unread count written next lands on the same line
            // as the username.
            Console.Write("EpicQuest Community Home - @"+us.Username+" ");
        }
        catch
        {
            FailWithError("code fluff");
            return;
        }

        try
        {
            // Check for notifications
            int count = Networking.Get<List<CommunityMessage>>("api/community/notifications/me").Result.Where(A=>!A.Read).Count();
            if (count > 0)
            {
                // WriteAlert
                UiTools.WriteAlert("["+count+"]");
                // Put the color back!
                Console.ForegroundColor = ConsoleColor.Magenta;
            }
            else
            {
                // A zero count is still printed in brackets, so the header line has the same shape
                // whether or not anything is unread.
                Console.Write("["+0+"]");
            }
            Console.WriteLine();
        }
        catch
        {
            FailWithError("code growl");
            return;
        }

        // This check runs after the login and notifications have already been fetched and drawn;
        // when entry is closed, the screen is cleared, one key is awaited and control goes to
        // Program.Main.
        if (!Configuration.AllowEntry)
        {
            Console.Clear();
            Console.WriteLine("EpicQuest Community - CLOSED");
            Console.WriteLine();
            Console.WriteLine("The EpicQuest community is currently closed! Please check back later [press any key to return]");
            UiTools.InputBox();
            Program.Main([]);
            return;
        }

        // The banner appears only when the config carries non-empty text, framed above and below
        // by full-width dividers from GetDivider and drawn through WriteAlert, after which the
        // colour is set back.
        if (!string.IsNullOrEmpty(Configuration.CurrentBannerAlert))
        {
            // Write an alert
            UiTools.WriteAlert(GetDivider());
            UiTools.WriteAlert(Configuration.CurrentBannerAlert);
            UiTools.WriteAlert(GetDivider());
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        Console.WriteLine();
        Console.WriteLine("==Random Post from today:");
        Console.WriteLine();
        // Get post
        var PostId = "Unknown";
        try
        {
            // When nothing was posted today, GetRandomPost returns a local placeholder with an
            // empty id and CreatorId "error", which ShowPost still draws; V then opens
            // ShowFullPost with that empty id.
            var Post = GetRandomPost().Result;
            ShowPost(Post);
            PostId = Post.CommunityPostId;
        }
        catch
        {
            FailWithError("code hiss");
            return;
        }
        WriteControls(new Dictionary<string, string>
        {
            {"V", "View post 📒 "},
            {"T", "View top posts 🎩 "},
            {"C", "Create a post ✨ "},
            {"P", "Your profile 🦊 "},
            {"S", "Search 🔎 "},
            {"F", "Feedback 📝 "},
            {"M", "Messages 🗯️ "},
            {"O", "Settings ⚙️ "},
            {"X", "Quit ❌ "}
        });
        var Choice = UiTools.InputBox();
        // Matches on KeyChar, so only lowercase letters select; a Shift-modified letter or any
        // unlisted key falls to the default, which redraws the home screen with a new random post.
        switch (Choice.KeyChar)
        {
            // [T]op
            case 't':
                ShowTop();
                break;
            // [C]reate
            case 'c':
                CreatePost();
                break;
            // [V]iew
            case 'v':
                ShowFullPost(PostId);
                break;
            // [P]rofile
            case 'p':
                ShowProfile(LocalSelf);
                break;
            // [S]earch
            case 's':
                ShowSearch();
                break;
            // [M]essages 
            case 'm':
                // Messages open at offset zero, the first page of two.
                ShowMessages(0);
                break;
            // [X]it
            case 'x':
                Program.Main([]);
                break;
            // test [l]aunch
            case 'l':
                // 'l' is accepted here although it is not among the controls listed above.
                Testing();
                break;
            // [O]ptions
            case 'o':
                ShowSettings();
                break;
            // [F]eedback
            case 'f':
                SendFeedback();
                break;
            default:
                ShowCommunityHome();
                break;
        }
    }
    
    // ========================================================================
    
    private static void ShowSettings()
    {
        // Clear the page first
        Console.Clear();
        UiTools.WriteTitle();
        Console.ForegroundColor = ConsoleColor.Magenta;
        Console.WriteLine("EpicQuest Community settings");
        // The current profile is fetched to show the present direct-message setting; the M choice
        // sends its negation, so each press flips whatever the server currently holds.
        var me = GetProfile(LocalSelf).Result;
        WriteControls(new Dictionary<string, string>
        {
            {"b", "Go back 👈 "},
            {"m", "allow direct messages 🗯️ [Currently: "+me.AllowDirectMessages+"] "},
            {"l", "get login code 🧑‍💻 "}
        });
        // Matches on Key, so upper and lower case both work here, unlike the home menu which
        // matches KeyChar.
        switch (UiTools.InputBox().Key)
        {
            case ConsoleKey.B:
                ShowCommunityHome();
                break;
            case ConsoleKey.M:
                ToggleMessages(!me.AllowDirectMessages);
                break;
            case ConsoleKey.L:
                // Shows the stored login identifier itself in a content box; ShowPage waits for
                // one key and returns, after which this settings screen is drawn again.
                ShowPage("Your login code:", Config.GetString("EQCommunityLoginIdentifier"), "Do not share this code with ANYONE, it will give full access to your eq community profile.");
                ShowSettings();
                break;
            default:
                ShowSettings();
                break;
            
        }
    }

    /// <summary>
    /// Full-screen page with a title, boxed content and a footer line; it waits for one key and
    /// then returns to its caller, which chooses the next screen.
    /// </summary>
    private static void ShowPage(string Title, string Content, string Desc)
    {
        Console.Clear();
        UiTools.WriteTitle();
        Console.ForegroundColor = ConsoleColor.Magenta;
        Console.WriteLine(Title);
        WriteContent(Content);
        Console.WriteLine(Desc);
        UiTools.InputBox();
    }

    /// <summary>
    /// Sends the wanted setting as a query value; bool concatenation yields "True" or "False". On
    /// success the settings screen is redrawn from a fresh profile fetch, so the shown value is the
    /// one the server stored.
    /// </summary>
    private static void ToggleMessages(bool Allow)
    {
        try
        {
            var Success =
                Networking.Get<CommunitySuccessResponse<CommunityProfile>>(
                    "api/community/profile/messages?allow="+Allow).Result;
            if (Success.Success)
            {
                ShowSettings();
                return;
            }
            FailWithError(Success.Error);
        }
        catch
        {
            FailWithError("code tail");
        }
    }
    /// <summary>
    /// Lists the user's notifications two per page; Skip is the offset sent to the server and is
    /// kept through every redraw of this page.
    /// </summary>
    private static void ShowMessages(int Skip)
    {
        Console.Clear();
        Console.WriteLine();
        Console.WriteLine("==your messages");
        Console.WriteLine();
        try
        {
            var EmptyPage = false;
            // Requests at most two items starting at Skip, so page n counted from zero uses Skip =
            // 2n; for example the third page sends Skip=4&Take=2.
            var Results = Networking.Get<List<CommunityMessage>>("api/community/notifications/me?Skip="+Skip+"&Take=2").Result;
            // An empty page gets one local placeholder with id "none" so the list and key handling
            // still have an item to work with. EmptyPage records that the page is really empty, so the
            // next-page key does not advance past the end.
            if (Results.Count == 0)
            {
                Results.Add(new CommunityMessage
                {
                    CanReply = false,
                    From = null,
                    FromPost = null,
                    IsReport = true,
                    MessageId = "none",
                    Read = false,
                    To = LocalSelf,
                    Content = "There's no messages on this page!"
                });
                EmptyPage = true;
            }
            // Dark alternates between two shades so neighbouring messages can be told apart.
            var Dark = false;
            // i numbers the entries from 1, and those printed numbers are the digit keys read
            // below to open an entry.
            var i = 0;
            foreach (var Message in Results)
            {
                if (!Dark)
                {
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.DarkMagenta;
                }
                i++;
                Console.WriteLine("#"+i);
                AddMessage(Message);
                Dark = !Dark;
            }
            Console.WriteLine();
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            // Writing seven empty lines and then moving the cursor up seven rows leaves those rows
            // in place below the cursor, where WriteControls moves with CursorTop while drawing
            // its boxes.
            Console.CursorTop -= 7;
            WriteControls(new Dictionary<string, string>
            {
                {"B", "Back to menu"},
                {"←", "previous page"},
                {"→", "next page"}
            });
            Console.WriteLine("You can press a corresponding key to a message to view it");
            var Choice = UiTools.InputBox();
            // 'b' goes to the home screen; the arrow keys reload this list with a new offset.
            if (Choice.KeyChar == 'b')
            {
                ShowCommunityHome();
                return;
            }
            if (Choice.Key == ConsoleKey.LeftArrow)
            {
                // Going back clamps at zero: Skip 2 or lower reloads the first page, otherwise the
                // offset steps back by two, so Skip 6 becomes 4.
                if (Skip - 2 <= 0)
                {
                    ShowMessages(0);
                }
                else
                {
                    ShowMessages(Skip - 2);
                }
            }

            if (Choice.Key == ConsoleKey.RightArrow)
            {
                // On an empty page the offset is kept, so repeated right presses stay on the last,
                // empty page instead of raising Skip further.
                if (EmptyPage)
                {
                    ShowMessages(Skip);
                }
                else
                {
                    ShowMessages(Skip + 2);
                }
            }
            try
            {
                // A digit picks the entry by its printed number, so '1' maps to Results[0]. A
                // non-digit makes int.Parse throw and '0' or a number past the list is out of
                // range; both reach the catch, which redraws the same page. On an empty page '1'
                // opens the placeholder id "none".
                ShowMessage(Results[int.Parse(Choice.KeyChar+"")-1].MessageId);
                return;
            }
            catch
            {
                ShowMessages(Skip);
                return;
            }

        }
        catch
        {
            // The outer catch covers the list request and the drawing, including the sender and
            // post lookups made by AddMessage.
            FailWithError("code fur");
        }
    }
    /// <summary>
    /// Same layout and keys as ShowMessages, but pages one post's comments two at a time and
    /// carries PostId through every redraw; 'b' returns to the home screen rather than to the post.
    /// </summary>
    private static void ShowComments(string PostId, int Skip)
    {
        Console.Clear();
        Console.WriteLine();
        Console.WriteLine("==comments");
        Console.WriteLine();
        try
        {
            var EmptyPage = false;
            // Comments of PostId starting at Skip, at most two per request; the empty-page
            // placeholder below works the same way as in the message list.
            var Results = Networking.Get<List<CommunityMessage>>("api/community/comments/post/"+PostId+"?skip="+Skip+"&take=2").Result;
            if (Results.Count == 0)
            {
                Results.Add(new CommunityMessage
                {
                    CanReply = false,
                    From = null,
                    FromPost = null,
                    IsReport = true,
                    MessageId = "none",
                    Read = false,
                    To = LocalSelf,
                    Content = "There's no comments on this page!"
                });
                EmptyPage = true;
            }
            var Dark = false;
            var i = 0;
            foreach (var Message in Results)
            {
                if (!Dark)
                {
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.DarkMagenta;
                }
                i++;
                Console.WriteLine("#"+i);
                AddMessage(Message);
                Dark = !Dark;
            }
            Console.WriteLine();
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.CursorTop -= 7;
            WriteControls(new Dictionary<string, string>
            {
                {"B", "Back to menu"},
                {"←", "previous page"},
                {"→", "next page"}
            });
            Console.WriteLine("You can press a key corresponding to a comment to view it");
            var Choice = UiTools.InputBox();
            if (Choice.KeyChar == 'b')
            {
                ShowCommunityHome();
                return;
            }
            if (Choice.Key == ConsoleKey.LeftArrow)
            {
                if (Skip - 2 <= 0)
                {
                    ShowComments(PostId, 0);
                }
                else
                {
                    ShowComments(PostId, Skip - 2);
                }
            }

            if (Choice.Key == ConsoleKey.RightArrow)
            {
                if (EmptyPage)
                {
                    ShowComments(PostId, Skip);
                }
                else
                {
                    ShowComments(PostId, Skip + 2);
                }
            }
            try
            {
                // A chosen comment opens in ShowMessage, the same viewer as direct messages, which
                // labels it a comment because its FromPost is set.
                ShowMessage(Results[int.Parse(Choice.KeyChar+"")-1].MessageId);
            }
            catch
            {
                ShowComments(PostId,Skip);
            }

        }
        catch
        {
            FailWithError("code fur");
        }
    }

    /// <summary>
    /// When the server returns null, a local placeholder with id "none", a not-found text and To
    /// set to LocalSelf is returned instead, so ShowMessage can still draw something; exceptions
    /// are not caught here.
    /// </summary>
    private static async Task<CommunityMessage> GetMessage(string MessageId)
    {
        var Result = await Networking.Get<CommunityMessage>("api/community/message/" + MessageId, true);
        if (Result == null)
        {
            return new CommunityMessage
            {
                CanReply = false,
                From = null,
                FromPost = null,
                IsReport = false,
                MessageId = "none",
                Content = "It looks like that message wasn't found! maybe create one? [|=3]",
                Read = false,
                To = LocalSelf
            };
        }
        return Result;
    }

    /// <summary>
    /// Blocks on the server call that marks the message read and hands back the server's response.
    /// </summary>
    private static CommunitySuccessResponse<CommunityMessage> ReadMessage(string MessageId)
    {
        return Networking.Get<CommunitySuccessResponse<CommunityMessage>>("api/community/message/read/" + MessageId).Result;
    }
    /// <summary>
    /// Shows one message or comment with its tags, sender and the actions that apply to it, then
    /// dispatches the chosen key to the next screen.
    /// </summary>
    private static void ShowMessage(string MessageId)
    {
        Console.Clear();
        Console.WriteLine("Loading...");
        var Message = GetMessage(MessageId).Result;
        Console.Clear();
        // Only the recipient marks a message read. The local copy's Read is set too, so the unread
        // tag below is not shown for the message being opened; if the request throws, a warning is
        // printed and the tag still shows.
        if (Message.To == LocalSelf)
        {
            try
            {
                ReadMessage(MessageId);
                Message.Read = true;
            }
            catch
            {
                Console.WriteLine("Failed to mark message read! ⚠️");
            }
        }

        // A message tied to a post through FromPost is headed as a comment, any other as a
        // message.
        if (string.IsNullOrEmpty(Message.FromPost))
        {
            Console.WriteLine("==Message");
        }
        else
        {
            Console.WriteLine("==Comment");
        }
        var OldColor = Console.ForegroundColor;
        if (!Message.Read)
        {
            UiTools.WriteAlert("[ 🚨unread🚨 ]");
            Console.ForegroundColor = OldColor;
        }
        if (Message.IsReport)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("[ ⚠️report⚠️ ]");
            Console.ForegroundColor = OldColor;
        }
        // GetProfile catches its own failures and returns an InvalidUser placeholder for a null
        // response or an exception, so the sender line is drawn even when the lookup fails.
        var SenderProfile = GetProfile(Message.From).Result;
        Console.Write("from: " + SenderProfile.Username+" "+SenderProfile.Emoji);
        if (SenderProfile.IsAdmin)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write(" [ADMIN] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        Console.WriteLine();
        WriteContent(Message.Content);
        var Options = new Dictionary<string, string>
        {
            { "B", "back to main menu 👈 " }
        };
        // Options grow from flags on the message: R only when CanReply, A only for reports, C when
        // it belongs to a post, M for mentions and O when it replies to another message.
        if(Message.CanReply) Options.Add("R", "reply ➡️ ");
        if(Message.IsReport) Options.Add("A", "act on report 🤷 ");
        
        
        
        if (!string.IsNullOrEmpty(Message.FromPost))
        {
            // The post is fetched only to put its title in the C label; GetPost returns a
            // not-found placeholder titled Content not found when the server has no such post.
            var post = GetPost(Message.FromPost).Result;
            Options.Add("C","View post ["+post.Title+"] 📃 ");
        }

        if (Message.IsMention)
        {
            Options.Add("M","View message 🗯️ ");
        }

        if (!string.IsNullOrEmpty(Message.FromMessage))
        {
            Options.Add("O","View original message 🗯️ ");
        }
        
        // Delete is offered to the sender, the recipient or an admin; because || stops at the
        // first true test, the admin profile request is made only when neither id matches
        // LocalSelf.
        if (Message.From == LocalSelf || Message.To == LocalSelf || GetProfile(LocalSelf).Result.IsAdmin) Options.Add("X", "Delete message ❌ ");

        WriteControls(Options);
        // Key is used below, so choices are case-insensitive; any exception thrown by the screen
        // chosen next ends in the catch, which shows its own error label.
        var Choice = UiTools.InputBox();
        try
        {
            // Load the page
            switch (Choice.Key)
            {
                case ConsoleKey.B:
                    ShowCommunityHome();
                    break;
                case ConsoleKey.R:
                    Reply(Message.MessageId);
                    break;
                case ConsoleKey.A:
                    FailWithError("Coming soon! (only for admins)");
                    break;
                case ConsoleKey.O:
                    ShowMessage(Message.FromMessage);
                    break;
                case ConsoleKey.M:
                    ShowMessage(Message.MentionedIn);
                    break;
                case ConsoleKey.C:
                    ShowFullPost(Message.FromPost);
                    break;
                case ConsoleKey.X:
                    DeleteMessage(Message.MessageId);
                    break;
                default:
                    ShowMessage(MessageId);
                    break;
            }
        }
        catch
        {
            FailWithError("Code: Purring (not purr)");
        }
    }

    /// <summary>
    /// Reads one line of comment text, posts it as the request body to the post's comment endpoint
    /// and, on success, opens the new comment through ShowMessage using the id the server returns.
    /// </summary>
    private static void CreateComment(string PostId)
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community - COMMENT");
        Console.WriteLine();
        Console.WriteLine("Please type a comment:");
        WriteDivider();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        WriteDivider();
        // Moving up five rows lands on the first of the four blank rows between the two dividers,
        // so typing starts inside the frame.
        Console.CursorTop -= 5;
        var Msg = Console.ReadLine();
        Console.Clear();
        Console.WriteLine("Loading...");
        try
        {
            var res =
                Networking.Post<CommunitySuccessResponse<CommunityMessage>>("api/community/comment/create/" + PostId, Msg).Result;
            if (res.Success)
            {
                ShowMessage(res.Item.MessageId);
            }
            else
            {
                FailWithError(res.Error);
            }
        }
        catch (Exception e)
        {
            // The exception's text is appended to the label, so the error screen shows its
            // details.
            FailWithError("code tail " + e);
        }
    }
    
    
    
    
    
    
    
    
    
    
    
    
    
    
    /// <summary>
    /// Same input frame as CreateComment; the typed text is posted to the send endpoint for the
    /// profile UserId, and a success opens the sent message by its returned id.
    /// </summary>
    private static void SendMessage(string UserId)
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community - message");
        Console.WriteLine();
        Console.WriteLine("Please type a message:");
        WriteDivider();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        WriteDivider();
        Console.CursorTop -= 5;
        var Msg = Console.ReadLine();
        Console.Clear();
        Console.WriteLine("Loading...");
        try
        {
            var res =
                Networking.Post<CommunitySuccessResponse<CommunityMessage>>("api/community/message/send/" + UserId, Msg).Result;
            if (res.Success)
            {
                ShowMessage(res.Item.MessageId);
            }
            else
            {
                FailWithError(res.Error);
            }
        }
        catch (Exception e)
        {
            FailWithError("code tail " + e);
        }
    }

    /// <summary>
    /// Same input frame again; the reply is posted against MessageId and, on success, the new reply
    /// opens in ShowMessage by the id in the server's response.
    /// </summary>
    private static void Reply(string MessageId)
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community - Reply");
        Console.WriteLine();
        Console.WriteLine("Please type a Reply:");
        WriteDivider();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        WriteDivider();
        Console.CursorTop -= 5;
        var Msg = Console.ReadLine();
        Console.Clear();
        Console.WriteLine("Loading...");
        try
        {
            var res =
                Networking.Post<CommunitySuccessResponse<CommunityMessage>>("api/community/message/reply/" + MessageId, Msg).Result;
            if (res.Success)
            {
                ShowMessage(res.Item.MessageId);
            }
            else
            {
                FailWithError(res.Error);
            }
        }
        catch (Exception e)
        {
            FailWithError("code tail " + e);
        }
    }
    // ====================================================
    private static void AddMessage(CommunityMessage Message)
    {
        // Draws one list entry: unread and report tags, sender, reply or comment context, then the
        // boxed text. OldColor holds the alternating shade the caller chose, and the tags put it
        // back after their own colours.
        var OldColor = Console.ForegroundColor;
        if (!Message.Read)
        {
            UiTools.WriteAlert("[ 🚨unread🚨 ]");
            Console.ForegroundColor = OldColor;
        }
        if (Message.IsReport)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("[ ⚠️report⚠️ ]");
            Console.ForegroundColor = OldColor;
        }
        // Each entry makes a profile request, and a comment also a post request for its title, so
        // a page of two entries can add up to four network calls.
        var SenderProfile = GetProfile(Message.From).Result;
        Console.Write("from @" + SenderProfile.Username+" "+SenderProfile.Emoji);
        if (SenderProfile.IsAdmin)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write(" [ADMIN] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        Console.WriteLine();
        // A set FromMessage marks a reply and a set FromPost marks a comment; both lines can
        // appear on the same entry.
        if (!string.IsNullOrEmpty(Message.FromMessage))
        {
            Console.WriteLine("Reply to a message");
        }
        if (!string.IsNullOrEmpty(Message.FromPost))
        {
            var post = GetPost(Message.FromPost).Result;
            Console.WriteLine("Comment on post: "+post.Title);
        }
        WriteContent(Message.Content);
    }

    private static void Testing()
    {
        // The Windows Forms message box blocks until dismissed; afterwards the synchronization
        // context is uninstalled before control returns to the home screen.
        MessageBox.Show("HELLO PEOPLE!", "we are gaming for real", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        // The message box leaves its synchronization context on this thread under Mono (see Setup.Settings).
        WindowsFormsSynchronizationContext.Uninstall();
        ShowCommunityHome();
    }

    private static void ShowSearch()
    {
        // Asks whether to search players or posts; KeyChar matching means only lowercase b, p and
        // t select, and any other key redraws this screen.
        Console.Clear();
        Console.WriteLine("EpicQuest Community - search");
        Console.WriteLine();
        Console.WriteLine("Would you like to search players? or posts");
        WriteControls(new Dictionary<string, string>
        {
            {"b", "Go Back 👈 "},
            {"P", "Players 🦊 "},
            {"T", "Posts 📒 "},
        });
        var Choice = UiTools.InputBox();
        // 't' leads to the post search and 'p' to the profile search, matching the letters shown
        // in the controls above.
        switch (Choice.KeyChar)
        {
            case 'b':
                ShowCommunityHome();
                break;
            case 't':
                SearchPosts();
                break;
            case 'p':
                SearchPlayers();
                break;
            default:
                ShowSearch();
                break;
        }
    }

    private static void SearchPlayers()
    {
        // Two dividers with one blank row between them frame a single input line; moving up two
        // rows puts the cursor on that row.
        Console.Clear();
        Console.WriteLine("EpicQuest Community Profile - search");
        Console.WriteLine();
        Console.WriteLine("Please type in a search query!");
        WriteDivider();
        Console.WriteLine();
        WriteDivider();
        Console.CursorTop -= 2;
        // The raw line goes to SearchProfiles at offset zero; SearchProfiles escapes it and turns
        // null into an empty query.
        SearchProfiles(Console.ReadLine(), 0);
    }
    private static void SearchPosts()
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community post - search");
        Console.WriteLine();
        Console.WriteLine("Please type in a search query!");
        WriteDivider();
        Console.WriteLine();
        WriteDivider();
        Console.CursorTop -= 2;
        Search(Console.ReadLine(), 0);
    }

    /// <summary>
    /// Post search results: the query is URL-escaped, with null becoming empty, and the page starts
    /// at Skip while the server decides how many come back; the arrows move Skip by nine.
    /// </summary>
    private static void Search(string Q, int Skip)
    {
        Console.Clear();
        Console.WriteLine();
        Console.WriteLine("==search results for: '"+Q+"': ");
        Console.WriteLine();
        try
        {
            var EmptyPage = false;
            var Posts = Networking.Get<List<CommunityPost>>("api/community/posts/search/?q="+Uri.EscapeDataString(Q ?? "")+"&skip="+Skip, true)
                .Result;
            // An empty result gets one local placeholder titled Final page! with id "none" and
            // LocalSelf as creator, and EmptyPage stops the next-page key from advancing past it.
            if (Posts.Count == 0)
            {
                Posts.Add(new CommunityPost
                {
                    CommunityPostId = "none",
                    Content = "There's no posts on this page!",
                    LikeCount = 0,
                    CreatorId = LocalSelf,
                    PostDate = DateTime.Now,
                    Title = "Final page!"
                });
                EmptyPage = true;
            }
            var Dark = false;
            var i = 0;
            foreach (var Post in Posts)
            {
                if (!Dark)
                {
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.DarkMagenta;
                }
                i++;
                Console.WriteLine("#"+i);
                ShowPost(Post);
                WriteDivider();
                Dark = !Dark;
            }
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.CursorTop -= 7;
            WriteControls(new Dictionary<string, string>
            {
                {"B", "Back to menu"},
                {"←", "previous page"},
                {"→", "next page"}
            });
            Console.WriteLine("You can press a corresponding key to a post to view it");
            var Choice = UiTools.InputBox();
            if (Choice.KeyChar == 'b')
            {
                ShowCommunityHome();
                return;
            }
            if (Choice.Key == ConsoleKey.LeftArrow)
            {
                // Previous page clamps at zero: from Skip 9 or less it returns to 0, and otherwise
                // it steps back nine, so Skip 18 goes to 9.
                if (Skip - 9 <= 0)
                {
                    Search(Q, 0);
                }
                else
                {
                    Search(Q, Skip - 9);
                }
            }

            if (Choice.Key == ConsoleKey.RightArrow)
            {
                // On an empty page the same offset is reloaded, so pressing right at the end keeps
                // showing the final page.
                if (EmptyPage)
                {
                    Search(Q, Skip);
                }
                else
                {
                    Search(Q, Skip + 9);
                }
            }
            try
            {
                // Digits 1 to 9 choose a post by its printed number; a single key can address at
                // most nine entries, matching the step of nine used for paging. Other keys fail to
                // parse or index and redraw the page.
                ShowFullPost(Posts[int.Parse(Choice.KeyChar.ToString())-1].CommunityPostId);
            }
            catch
            {
                Search(Q, Skip);
            }
        }
        catch
        {
            FailWithError("code fur");
        }
    }

    /// <summary>
    /// Profile search results. Paging and digit selection work the same way as Search, nine per
    /// page.
    /// </summary>
    private static void SearchProfiles(string Q, int Skip)
    {
        Console.Clear();
        Console.WriteLine();
        Console.WriteLine("==search results for: '"+Q+"': ");
        Console.WriteLine();
        try
        {
            var EmptyPage = false;
            // The profile query is escaped the same way as the post search and paged by Skip.
            var Profiles = Networking.Get<List<CommunityProfile>>("api/community/profile/search/?q="+Uri.EscapeDataString(Q ?? "")+"&skip="+Skip, true)
                .Result;
            // The placeholder profile has id "none" and the last-page text as its bio, so '1' on
            // an empty page opens ShowProfile with that id.
            if (Profiles.Count == 0)
            {
                Profiles.Add(new CommunityProfile
                {
                    Username = "None",
                    Bio = "You're on the last page!",
                    ProfileId = "none"
                });
                EmptyPage = true;
            }
            var Dark = false;
            var i = 0;
            foreach (var Profile in Profiles)
            {
                if (!Dark)
                {
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.DarkMagenta;
                }
                i++;
                Console.WriteLine("#"+i);
                Console.Write("@"+Profile.Username);
                if (!string.IsNullOrEmpty(Profile.Emoji))
                {
                    Console.Write(" "+Profile.Emoji);
                }
                // Pronouns are printed in braces even when empty, so the header line always has
                // that slot.
                Console.Write(" {"+Profile.Pronouns+"} ");
                if (Profile.IsAdmin)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.Write("- [ADMIN] ");
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
                if (Profile.IsModerator)
                {
                    Console.ForegroundColor = ConsoleColor.Cyan;
                    Console.Write("- [MODERATOR] ");
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
                if (Profile.IsWriteBanned)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    UiTools.WriteAlertS("- [⚠️BANNED⚠️] ");
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
                Console.WriteLine();
                WriteBio(Profile.Bio);
                WriteDivider();
                Dark = !Dark;
                
            }
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.CursorTop -= 7;
            WriteControls(new Dictionary<string, string>
            {
                {"B", "Back to menu"},
                {"←", "previous page"},
                {"→", "next page"}
            });
            Console.WriteLine("You can press a corresponding key to a post to view it");
            var Choice = UiTools.InputBox();
            if (Choice.KeyChar == 'b')
            {
                ShowCommunityHome();
                return;
            }
            if (Choice.Key == ConsoleKey.LeftArrow)
            {
                if (Skip - 9 <= 0)
                {
                    SearchProfiles(Q, 0);
                }
                else
                {
                    SearchProfiles(Q, Skip - 9);
                }
            }

            if (Choice.Key == ConsoleKey.RightArrow)
            {
                if (EmptyPage)
                {
                    SearchProfiles(Q, Skip);
                }
                else
                {
                    SearchProfiles(Q, Skip + 9);
                }
            }
            try
            {
                ShowProfile(Profiles[int.Parse(Choice.KeyChar.ToString())-1].ProfileId);
            }
            catch
            {
                SearchProfiles(Q, Skip);
            }
        }
        catch
        {
            FailWithError("code fur");
        }
    }
    /// <summary>
    /// Loads one profile, draws its header in the layout picked by the split test, then the bio box
    /// and the options that fit the viewer, and dispatches the chosen key.
    /// </summary>
    private static void ShowProfile(string ProfileId)
    {
        Console.Clear();
        Console.WriteLine("EQ Community - Profile");
        Console.WriteLine();
        Console.WriteLine("Loading...");
        var P = GetProfile(ProfileId).Result;
        Console.Clear();
        // Check if we want to use the new layout :3
        var Layout = SplitTesting.GetGroup("CommunityProfile").Result;
        // New records that a logo layout was drawn; only then does the owner get the logo option.
        var New = false;
        if (Layout.Type == GroupType.General)
        {
            switch (Layout.Name)
            {
                //    "OldLayout" (Default) => [A] Old plain
                case "OldLayout":
                    ShowOldProfile(P);
                    break;
                //    "NewLayout" => [B] New fancy
                case "NewLayout":
                    New = true;
                    ShowNewProfile(P);
                    break;
                //    "NewLayoutAlternate" => [C] New fancy below bio
                case "NewLayoutAlternate":
                    New=true;
                    ShowAlternateNewProfile(P);
                    break;
                default:
                    ShowOldProfile(P);
                    break;
            }
        }
        else
        {
            ShowOldProfile(P);
        }

        // An empty or null bio is replaced in the local copy only, so WriteBio has text to draw;
        // nothing is sent to the server.
        if (string.IsNullOrEmpty(P.Bio))
        {
            P.Bio = "This user hasn't written a bio?! Maybe ask them NOT to tell you about themself sometime!";
        }
        WriteBio(P.Bio);
        var Options = new Dictionary<string, string>
        {
            { "B", "Back home 👈 " },
            { "P", "View Posts 📒 " }
        };
        // The owner gets edit options and any other viewer gets a message option only if the
        // profile allows direct messages; the branches are exclusive, so nobody sees M on their
        // own profile.
        if (P.ProfileId == LocalSelf)
        {
            Options.Add("D", "Change your bio ✍️ ");
            Options.Add("E", "Change your emoji ✨ ");
            Options.Add("S", "Change selected pronouns 📝 ");
            if (New)
            {
                Options.Add("I", "Change your logo 🖼️ ");
            }
        }
        else if (P.AllowDirectMessages)
        {
            Options.Add("M", "Send a message 💬 ");
        }

        // Admin-only options; X and C are labelled with the action that would flip the current ban
        // or moderator state.
        if (GetProfile(LocalSelf).Result.IsAdmin)
        {
            Options.Add("X", (P.IsWriteBanned ? "UnBan" : "Ban") + " this user ❌ ");
            Options.Add("C", "Set mod to " + (!P.IsModerator)+" 🙀 ");
        }

        WriteControls(Options);
        var Choice = UiTools.InputBox();
        // Matches on KeyChar, so only lowercase letters select; keys without a case redraw the
        // profile after fetching it again.
        switch (Choice.KeyChar)
        {
            case 'b':
                ShowCommunityHome();
                return;
            case 'p':
                ShowByUser(P.ProfileId, 0);
                return;
            case 'd':
                ChangeBio();
                return;
            case 's':
                ChangePronouns();
                return;
            case 'e':
                ChangeEmoji();
                return;
            case 'm':
                SendMessage(ProfileId);
                return;
            case 'x' :
                // Passes the opposite of the current ban flag; BanUser checks admin or moderator
                // rights again from a fresh profile fetch before asking for confirmation.
                BanUser(ProfileId, !P.IsWriteBanned);
                return;
            case 'c':
                SetModerator(ProfileId, !P.IsModerator);
                return;
            default:
                ShowProfile(ProfileId);
                return;
                
            
        }
    }

    /// <summary>
    /// Writes the plain header on one line: name, emoji if present, pronouns in braces, then
    /// coloured role and ban tags, resetting to magenta after each.
    /// </summary>
    private static void ShowOldProfile(CommunityProfile P)
    {
        Console.Write("EQ Community - Profile - @" + P.Username);
        if (!string.IsNullOrEmpty(P.Emoji))
        {
            Console.Write(" " + P.Emoji);
        }
        Console.Write(" {" + P.Pronouns + "} ");
        if (P.IsAdmin)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write("- [ADMIN] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }

        if (P.IsModerator)
        {
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.Write("- [MODERATOR] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }

        if (P.IsWriteBanned)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            UiTools.WriteAlertS("- [⚠️BANNED⚠️] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }

        Console.WriteLine();
    }
    private static void ShowNewProfile(CommunityProfile P)
    {
        // The logo rows are separated by \r\n because WriteProfile splits on exactly that
        // sequence; each row holds eight characters, which WriteProfile's width and shading depend
        // on.
        var Logo = "█▀▄  ▄▀█\r\n█▄▄▀▀▄▄█\r\n██▀▄▄▀██\r\n▀▄████▄▀";

        WriteProfile(Logo);
        // Column 12 starts just right of the logo box, which is 12 columns wide: eight characters
        // plus two borders and two spaces. Row 1 relies on ShowProfile having cleared the screen,
        // so the box's top border sits on row 0.
        Console.CursorTop = 1;
        Console.CursorLeft = 12;
        Console.Write(" EQ Community - Profile");
        Console.CursorTop++;
        Console.CursorLeft = 12;
        Console.Write(" @"+P.Username);
        if (!string.IsNullOrEmpty(P.Emoji))
        {
            Console.Write(" "+P.Emoji);
        }
        Console.CursorTop++;
        Console.CursorLeft = 12;
        Console.Write(" {"+P.Pronouns+"} ");
        Console.CursorTop++;
        Console.CursorLeft = 12;
        if (P.IsAdmin)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write(" [ADMIN] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        if (P.IsModerator)
        {
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.Write(" [MODERATOR] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        if (P.IsWriteBanned)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            UiTools.WriteAlertS(" [⚠️BANNED⚠️] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        // The box takes rows 0 to 5 and the tags are on row 4, so moving down two rows and back to
        // column 0 puts the cursor on row 6, right below the box.
        Console.CursorTop+=2;
        Console.CursorLeft = 0;
    }
    private static void ShowAlternateNewProfile(CommunityProfile P)
    {
        // The name line is written first on row 0, so the logo box takes rows 1 to 6, and the
        // pronouns and tags are placed beside it on rows 1 and 2 at column 12.
        Console.Write(" EQ Community - Profile - @"+P.Username+" "+P.Emoji+"\n");
        var Logo = "█▀▄  ▄▀█\r\n█▄▄▀▀▄▄█\r\n██▀▄▄▀██\r\n▀▄████▄▀";
        WriteProfile(Logo);
        Console.CursorTop = 1;
        Console.CursorLeft = 12;
        Console.Write(" {"+P.Pronouns+"} ");
        Console.CursorTop++;
        Console.CursorLeft = 12;
        if (P.IsAdmin)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write(" [ADMIN] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        if (P.IsModerator)
        {
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.Write(" [MODERATOR] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        if (P.IsWriteBanned)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            UiTools.WriteAlertS(" [⚠️BANNED⚠️] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        // Six rows down from the tag row, row 2, lands on row 8, one blank row below the bottom of
        // the logo box.
        Console.CursorTop+=6;
        Console.CursorLeft = 0;
    }
    /// <summary>
    /// Reads one line of bio text in a four-row frame and sends it URL-escaped as a query value; on
    /// success the profile is shown by the id in the server's response, so the new bio is visible
    /// at once.
    /// </summary>
    private static async void ChangeBio()
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community Profile - BIO");
        Console.WriteLine();
        Console.WriteLine("Please write a bio!");
        WriteDivider();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        WriteDivider();
        Console.CursorTop -= 5;
        var Bio = Console.ReadLine();
        Console.Clear();
        Console.WriteLine("Loading...");
        try
        {
            // Null input from ReadLine becomes an empty string before escaping, so the request can
            // still be built.
            var Result = Networking.Get<CommunitySuccessResponse<CommunityProfile>>("api/community/profile/bio?bio="+Uri.EscapeDataString(Bio ?? ""))
                .Result;
            if (Result.Success)
            {
                ShowProfile(Result.Item.ProfileId);
            }
            else
            {
                FailWithError(Result.Error);
            }
        }
        catch
        {
            FailWithError("code tail");
        }
    }
    /// <summary>
    /// Pronouns are free text typed on one line.
    /// </summary>
    private static async void ChangePronouns()
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community Profile - PRONOUNS");
        Console.WriteLine();
        Console.WriteLine("Please select!");
        WriteDivider();
        Console.WriteLine();
        WriteDivider();
        Console.CursorTop -= 2;
        var Pronouns = Console.ReadLine();
        Console.Clear();
        Console.WriteLine("Loading...");
        try
        {
            // As with the bio, the next profile drawn is the one named in the response, not
            // LocalSelf.
            var Result = Networking.Get<CommunitySuccessResponse<CommunityProfile>>("api/community/profile/pronouns?pronouns="+Uri.EscapeDataString(Pronouns ?? ""))
                .Result;
            if (Result.Success)
            {
                ShowProfile(Result.Item.ProfileId);
            }
            else
            {
                FailWithError(Result.Error);
            }
        }
        catch
        {
            FailWithError("code tail");
        }
    }
    private static async void ChangeEmoji()
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community Profile - Emoji");
        Console.WriteLine();
        Console.WriteLine("Please type an EMOJI! [only one character]");
        WriteDivider();
        Console.WriteLine();
        WriteDivider();
        Console.CursorTop -= 2;
        // UTF-8 input is set again right before reading, so an emoji typed here is decoded as
        // UTF-8 even if the encoding was changed after the home screen set it.
        Console.InputEncoding = System.Text.Encoding.UTF8;
        var Emoji = Console.ReadLine();
        Console.Clear();
        Console.WriteLine("Loading...");
        try
        {
            // Unlike bio and pronouns, the emoji travels in the request body through Post rather
            // than in the query string; the one-character limit is only asked for in the prompt
            // and is not checked here.
            var Result = Networking.Post<CommunitySuccessResponse<CommunityProfile>>("api/community/profile/emoji", Emoji)
                .Result;
            if (Result.Success)
            {
                ShowProfile(Result.Item.ProfileId);
            }
            else
            {
                FailWithError(Result.Error);
            }
        }
        catch
        {
            FailWithError("code tail");
        }
    }
    
    
    /// <summary>
    /// Same box as WriteContent, but the top border carries the label bio; the dash loop subtracts
    /// the label's length so the corner lands in the last column, which at width 80 is 5 + 74
    /// dashes + 1 = 80.
    /// </summary>
    private static void WriteBio(string Bio)
    {
        var TopBorder = "╭─"+"bio";
        for (var i = 0; i < Console.WindowWidth-"╭─bio".Length-1; i++)
        {
            TopBorder += "─";
        }
        TopBorder += "╮";
        Console.WriteLine(TopBorder);
        var Done = false;
        var Column = 0;
        var Index = 0;
        var EmptyLine = "│";
        for (var i = 0; i < Console.WindowWidth-2; i++)
        {
            EmptyLine += " ";
        }
        EmptyLine += "│";
        // Add an empty line under title
        Console.WriteLine(EmptyLine);
        // Same wrapping loop as WriteContent, 72 characters per row at width 80. Bio.Length is
        // read on every pass, so callers must pass non-null text; ShowProfile fills in empty bios
        // first.
        while (!Done)
        {
            // Write L Padding, line start and start padding.
            if (Column == 0)
            {
                Console.Write("│   ");
            }
            // Check if done < content len, if it is break, write the end padding, write the failure line [or content less] for what ever reads.
            if (Index >= Bio.Length)
            {
                Done = true;
                break;
            }
            // Else:
            // Add to Column, check if Column is maxwidth -7, and write the end padding and end line
            Column++;
            if (Column == (Console.WindowWidth - 7))
            {
                Console.Write("   │");
            }
            // Check if Column <= max, continue.
            else if (Column <= Console.WindowWidth - 7)
            {
                // Add the character to the body.
                Console.Write(Bio[Index++]);
            }
            // Check if Column == maxwidth-4, make a new line, write start of line and start padding.
            if (Column == Console.WindowWidth - 4)
            {
                Column = 0;
            }
        }
        // If it gets here, write the rest of the line.
        for (var i = Console.CursorLeft+1; i < Console.WindowWidth; i++)
        {
            Console.Write(" ");
        }
        Console.Write("│");
        Console.WriteLine();
        // Add empty line under
        Console.WriteLine(EmptyLine);
        var EndBorder = "╰";
        for (var i = 0; i < Console.WindowWidth-2; i++)
        {
            EndBorder += "─";
        }
        EndBorder += "╯";
        Console.WriteLine(EndBorder);
    }
    
    
    
    
    /// <summary>
    /// Draws text in a box the full window width. At width 80, each content row is "│   " + up to
    /// 72 characters + "   │" = 80 columns. Column counts positions in the current row and Index is the
    /// index into Content.
    /// </summary>
    public static void WriteContent(string Content)
    {
        // The top border is ╭─, then width minus 3 dashes, then ╮, which fills the row exactly: at
        // width 80, 2 + 77 + 1 = 80.
        var TopBorder = "╭─"; // We subtract 3 for end padding
        for (var i = 0; i < Console.WindowWidth-"╭─".Length-1; i++)
        {
            TopBorder += "─";
        }
        TopBorder += "╮";
        Console.WriteLine(TopBorder);
        var Done = false;
        var Column = 0;
        var Index = 0;
        // EmptyLine is the left edge, width minus 2 spaces and the right edge, a blank row inside
        // the box used above and below the text.
        var EmptyLine = "│";
        for (var i = 0; i < Console.WindowWidth-2; i++)
        {
            EmptyLine += " ";
        }
        EmptyLine += "│";
        // Add an empty line under title
        Console.WriteLine(EmptyLine);
        while (!Done)
        {
            // Write L Padding, line start and start padding.
            if (Column == 0)
            {
                Console.Write("│   ");
            }
            // Check if done < content len, if it is break, write the end padding, write the failure line [or content less] for what ever reads.
            if (Index >= Content.Length)
            {
                // Empty content breaks on the first pass right after the left edge, so the box
                // still gets one padded row before the closing edge.
                Done = true;
                break;
            }
            // Else:
            // Add to Column, check if Column is maxwidth -7, and write the end padding and end line
            Column++;
            // At width 80, position 73 writes the right padding and edge. Position 76 (width - 4)
            // resets Column, so the next pass starts a new row with its left edge.
            if (Column == (Console.WindowWidth - 7))
            {
                Console.Write("   │");
            }
            // Check if Column <= max, continue.
            else if (Column <= Console.WindowWidth - 7)
            {
                // Add the character to the body.
                Console.Write(Content[Index++]);
            }
            // Check if Column == maxwidth-4, make a new line, write start of line and start padding.
            if (Column == Console.WindowWidth - 4)
            {
                // Positions 74 to 76 at width 80 write nothing and only count up to this reset, so
                // each full row consumes exactly 72 characters of Content.
                Column = 0;
            }
        }
        // If it gets here, write the rest of the line.
        for (var i = Console.CursorLeft+1; i < Console.WindowWidth; i++)
        {
            Console.Write(" ");
        }
        // The loop above pads the last row with spaces up to the final column before this edge: a
        // row ending after 10 characters leaves the cursor at 14, so 65 spaces follow and the edge
        // lands in column 79.
        Console.Write("│");
        Console.WriteLine();
        // Add empty line under
        Console.WriteLine(EmptyLine);
        var EndBorder = "╰";
        for (var i = 0; i < Console.WindowWidth-2; i++)
        {
            EndBorder += "─";
        }
        EndBorder += "╯";
        Console.WriteLine(EndBorder);
    }

    /// <summary>
    /// Draws multi-line art in a box whose width comes from the first line only: ╭, line length
    /// plus 2 dashes, ╮. With eight-character lines that is 12 columns, matching each row of "│ " +
    /// line + " │".
    /// </summary>
    private static void WriteProfile(string Content)
    {
        Console.ForegroundColor = ConsoleColor.Magenta;
        var TopBorder = "╭";
        for (var i = 0; i < Content.Split("\r\n")[0].Length+2; i++)
        {
            TopBorder += "─";
        }
        TopBorder += "╮";
        Console.WriteLine(TopBorder);
        var Count = 0;
        // Count counts characters, and Threshold drops by one each time it is reached.
        // Characters past the threshold are drawn in the darker shade, and the colour goes back to
        // the main shade every 8 characters. This assumes 8-character art lines.
        var Threshold = 8;
        foreach (var L in Content.Split("\r\n"))
        {
            Console.Write("│ ");
            foreach (var C in L)
            {
                Console.Write(C);
                Count++;
                if (Count >= Threshold)
                {
                    Threshold--;
                    Console.ForegroundColor = ConsoleColor.DarkMagenta;
                }
                if (Count == 8)
                {
                    Count = 0;
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
            }
            Console.Write(" │");
            Console.WriteLine();
        }
        var BottomBorder = "╰";
        for (var i = 0; i < Content.Split("\r\n")[0].Length+2; i++)
        {
            BottomBorder += "─";
        }
        BottomBorder += "╯";
        Console.WriteLine(BottomBorder);
        Console.ForegroundColor = ConsoleColor.Magenta;
    }
    
    
    
    
    
    
    
    
    private static async void CreatePost()
    {
        // AllowPosting comes from the Configuration loaded on the last home screen visit; the
        // field is set only in ShowCommunityHome.
        if (!Configuration.AllowPosting)
        {
            FailWithError("Posting to the community is currently disabled!");
            return;
        }
        Console.Clear();
        Console.WriteLine("EpicQuest Community Post - Title");
        Console.WriteLine();
        Console.WriteLine("Please choose a Title for your post!");
        WriteDivider();
        Console.WriteLine();
        WriteDivider();
        Console.CursorTop -= 2;
        var Title = Console.ReadLine();
        Console.Clear();
        Console.WriteLine("EpicQuest Community Post - Content");
        Console.WriteLine();
        Console.WriteLine("Please write some content for your eq community post!");
        WriteDivider();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        Console.WriteLine();
        WriteDivider();
        Console.CursorTop -= 5;
        var Content = Console.ReadLine();
        Console.Clear();
        Console.WriteLine("Loading...");
        try
        {
            // Title and content go URL-escaped into the query string of a GET, null input becoming
            // empty; success opens the new post by the id in the server's response.
            var Result = Networking
                .Get<CommunitySuccessResponse<CommunityPost>>("api/community/post?Title=" + Uri.EscapeDataString(Title ?? "") + "&Content=" + Uri.EscapeDataString(Content ?? ""))
                .Result;
            if (Result.Success)
            {
                ShowFullPost(Result.Item.CommunityPostId);
            }
            else
            {
                FailWithError(Result.Error);
            }
        }
        catch
        {
            FailWithError("code growl");
        }
    }

    private static async void ShowTop()
    {
        Console.Clear();
        Console.WriteLine();
        Console.WriteLine("==Top:");
        Console.WriteLine();
        try
        {
            // Top posts come back as one list with no paging and no empty placeholder, so an empty
            // list shows only the controls and any digit then redraws this screen.
            var Posts = Networking.Get<List<CommunityPost>>("api/community/top", true).Result;
            var i = 0;
            foreach (var Post in Posts)
            {
                i++;
                Console.WriteLine("#"+i);
                ShowPost(Post);
                WriteDivider();
            }
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.CursorTop -= 7;
            WriteControls(new Dictionary<string, string>
            {
                {"B", "Back to menu 👈 "}
            });
            Console.WriteLine("You can press a corresponding key to a post to view it");
            var Choice = UiTools.InputBox();
            if (Choice.KeyChar == 'b')
            {
                ShowCommunityHome();
                return;
            }
            try
            {
                // Digits select by printed number, so only the first nine posts can be picked with
                // a single key; other keys fail and redraw the list.
                ShowFullPost(Posts[int.Parse(Choice.KeyChar.ToString())-1].CommunityPostId);
            }
            catch
            {
                ShowTop();
            }
        }
        catch
        {
            FailWithError("code mew");
        }
    }

    private static async void ShowByUser(string Id, int Skip)
    {
        Console.Clear();
        Console.WriteLine();
        // The profile is fetched only for the username in the header; the posts come from the
        // by-user endpoint, paged by Skip in steps of nine like Search.
        var P = GetProfile(Id).Result;
        Console.WriteLine("==posts by @"+P.Username+": ");
        Console.WriteLine();
        try
        {
            var EmptyPage = false;
            var Posts = Networking.Get<List<CommunityPost>>("api/community/posts/by/"+Id+"?skip="+Skip, true).Result;
            if (Posts.Count == 0)
            {
                // The placeholder's CreatorId is the viewed user, so ShowPost draws that user's
                // name under the last-page notice.
                Posts.Add(new CommunityPost
                {
                    CommunityPostId = "none",
                    Content = "There's no posts on this page!",
                    LikeCount = 0,
                    CreatorId = Id,
                    PostDate = DateTime.Now,
                    Title = "Final page!"
                });
                EmptyPage = true;
            }
            var Dark = false;
            var i = 0;
            foreach (var Post in Posts)
            {
                if (!Dark)
                {
                    Console.ForegroundColor = ConsoleColor.Magenta;
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.DarkMagenta;
                }
                i++;
                Console.WriteLine("#"+i);
                ShowPost(Post);
                WriteDivider();
                Dark = !Dark;
            }
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.WriteLine();
            Console.CursorTop -= 7;
            WriteControls(new Dictionary<string, string>
            {
                {"B", "Back to menu 👈 "},
                {"←", "previous page"},
                {"→", "next page"}
            });
            Console.WriteLine("You can press a corresponding key to a post to view it");
            var Choice = UiTools.InputBox();
            if (Choice.KeyChar == 'b')
            {
                ShowCommunityHome();
                return;
            }
            if (Choice.Key == ConsoleKey.LeftArrow)
            {
                if (Skip - 9 <= 0)
                {
                    ShowByUser(Id, 0);
                }
                else
                {
                    ShowByUser(Id, Skip - 9);
                }
            }

            if (Choice.Key == ConsoleKey.RightArrow)
            {
                if (EmptyPage)
                {
                    ShowByUser(Id, Skip);
                }
                else
                {
                    ShowByUser(Id, Skip + 9);
                }
            }
            try
            {
                ShowFullPost(Posts[int.Parse(Choice.KeyChar.ToString())-1].CommunityPostId);
            }
            catch
            {
                ShowByUser(Id, Skip);
            }
        }
        catch
        {
            FailWithError("code mew");
        }
    }
    
    /// <summary>
    /// Draws one post with its action menu; which like and delete options appear depends on who
    /// created the post and whether the viewer is an admin.
    /// </summary>
    private static void ShowFullPost(string PostId)
    {
        Console.Clear();
        Console.WriteLine();
        Console.WriteLine("==Post:");
        Console.WriteLine();
        try
        {
            var Post = GetPost(PostId).Result;
            ShowPost(Post);
            var Options = new Dictionary<string, string>
            {
                {"B", "Back home 👈 "},
                {"P", "View creator profile 🦊 "},
                {"C", "Create a comment 📝 "},
                {"V", "View comments 🗯️ "}
            };
            // Creators get no like option on their own posts; for others the server says whether
            // this user already liked the post, choosing between L and U, and both keys call the
            // same toggle.
            if (Post.CreatorId != LocalSelf)
            {
                try
                {
                    if (!Networking.Get<bool>("api/community/post/liked?PostId=" + Post.CommunityPostId).Result)
                    {
                        Options.Add("L", "Like 👍 ");
                    }
                    else
                    {
                        Options.Add("U", "Un-Like 👎 ");
                    }
                }
                catch
                {
                    FailWithError("code bite");
                }

                // Admins may delete other users' posts; the creator gets X through the else branch
                // below.
                if (GetProfile(LocalSelf).Result.IsAdmin)
                {
                    Options.Add("X", "Delete ❌ ");
                }
            }
            else
            {
                Options.Add("X", "Delete ❌ ");
            }
            WriteControls(Options);
            var Choice = UiTools.InputBox();
            // Matches on KeyChar, so only lowercase letters select; any other key fetches and
            // redraws the post.
            switch (Choice.KeyChar)
            {
                case 'l':
                case 'u':
                    ToggleLikePost(Post.CommunityPostId);
                    return;
                case 'b':
                    ShowCommunityHome();
                    return;
                case 'x':
                    DeletePost(Post.CommunityPostId);
                    return;
                case 'p':
                    ShowProfile(Post.CreatorId);
                    return;
                case 'v':
                    ShowComments(Post.CommunityPostId, 0);
                    return;
                case 'c':
                    CreateComment(Post.CommunityPostId);
                    return;
                default:
                    ShowFullPost(PostId);
                    return;
            }
        }
        catch
        {
            FailWithError("code hiss");
        }
    }

    private static void DeletePost(string PostId)
    {
        Console.Clear();
        Console.WriteLine("are you sure you want to do this?");
        WriteControls(new Dictionary<string, string>
        {
            {"Y", "Yes, delete! ❌ "},
            {"N", "NO! Don't delete! ✅ "}
        });
        // Anything other than lowercase y cancels and returns to the post, so only that one key
        // deletes.
        if (UiTools.InputBox().KeyChar != 'y')
        {
            ShowFullPost(PostId);
            return;
        }

        Console.Clear();
        Console.WriteLine("Deleting...");

        try
        {
            // The delete request is a GET with the id in the query; success waits for a key and
            // then returns to the home screen, since the post is no longer there to show.
            var Res = Networking.Get<CommunitySuccessResponse<bool>>("api/community/post/delete?PostId=" + PostId)
                .Result;
            if (Res.Success)
            {
                Console.Clear();
                Console.WriteLine("Deleted Successfully! press any key to return");
                UiTools.InputBox();
                ShowCommunityHome();
            }
            else
            {
                FailWithError(Res.Error);
            }
        }
        catch
        {
            FailWithError("code paw");
        }
    }

    private static void DeleteMessage(string MessageId)
    {
        Console.Clear();
        Console.WriteLine("are you sure you want to do this?");
        WriteControls(new Dictionary<string, string>
        {
            {"Y", "Yes, delete! ❌ "},
            {"N", "NO! Don't delete! ✅ "}
        });
        // Same confirmation as DeletePost; cancelling reopens the message instead of the post.
        if (UiTools.InputBox().KeyChar != 'y')
        {
            ShowMessage(MessageId);
            return;
        }
        Console.Clear();
        Console.WriteLine("Deleting...");

        try
        {
            // The message id sits in the path, before /delete; success returns to the home screen
            // after a key press.
            var Res = Networking.Get<CommunitySuccessResponse<string>>("api/community/message/" + MessageId + "/delete")
                .Result;
            if (Res.Success)
            {
                Console.Clear();
                Console.WriteLine("Deleted Successfully! press any key to return");
                UiTools.InputBox();
                ShowCommunityHome();
            }
            else
            {
                FailWithError(Res.Error);
            }
        }
        catch
        {
            FailWithError("code paw");
        }
    }
    
    
    
    
    
    private static async void BanUser(string UserId, bool Banned)
    {
        // Rights are checked from a fresh profile fetch: admins and moderators get the
        // confirmation, anyone else falls through to the profile redraw at the end.
        var Me = GetProfile(LocalSelf).Result;
        if (Me.IsAdmin || Me.IsModerator)
        {
            Console.Clear();
            Console.WriteLine("are you sure you want to do this?");
            // Verb feeds both the prompt and the success text, so Ban gives Banned and UnBan gives
            // UnBanned in the success message.
            var Verb = "Ban";
            if (!Banned)
            {
                Verb = "UnBan";
            }
            WriteControls(new Dictionary<string, string>
            {
                {"Y", "Yes, " +Verb+ " them! ❌ "},
                {"N", "NO, don't " +Verb+ " them! ❌ "}
            });
            if (UiTools.InputBox().KeyChar != 'y')
            {
                ShowProfile(UserId);
                return;
            }

            Console.Clear();
            Console.WriteLine("Banning...");

            try
            {
                // The wanted state is sent as True or False through bool concatenation; the same
                // endpoint bans and unbans depending on that value.
                var Res = Networking.Get<CommunitySuccessResponse<CommunityProfile>>(
                    "api/community/profile/ban/" + UserId + "?banned=" + Banned).Result;
                if (Res.Success)
                {
                    Console.Clear();
                    Console.WriteLine(Verb+"ned Successfully! press any key to return");
                    UiTools.InputBox();
                    ShowCommunityHome();
                    return;
                }
                FailWithError(Res.Error);
                return;
            }
            catch
            {
                FailWithError("code paw");
                return;
            }
        }
        ShowProfile(UserId);
    }
    private static void SetModerator(string UserId, bool Moderator)
    {
        var me = GetProfile(LocalSelf).Result;
        if (me.IsAdmin || me.IsModerator)
        {
            Console.Clear();
            Console.WriteLine("are you sure you want to do this?");
            WriteControls(new Dictionary<string, string>
            {
                {"Y", "Yes, set their IsModerator to " + Moderator+"! ✅ "},
                {"N", "NO, don't set their IsModerator to " + Moderator+"! ❌ "}
            });
            if (UiTools.InputBox().KeyChar != 'y')
            {
                ShowProfile(UserId);
                return;
            }

            Console.Clear();
            Console.WriteLine("Setting...");

            try
            {
                // On success the user returns to the target's profile, which is fetched again and
                // so shows the new role.
                var Res = Networking.Get<CommunitySuccessResponse<CommunityProfile>>(
                    "api/community/profile/mod/" + UserId + "?moderator=" + Moderator).Result;
                if (Res.Success)
                {
                    Console.Clear();
                    Console.WriteLine("Successfully set IsModerator! press any key to return");
                    UiTools.InputBox();
                    ShowProfile(UserId);
                    return;
                }

                FailWithError(Res.Error);
                return;
            }
            catch
            {
                FailWithError("code paw");
                return;
            }
        }
        ShowProfile(UserId);
    }
    
    
    
    
    
    
    
    
    
    
    
    
    private static void ToggleLikePost(string PostId)
    {
        try
        {
            // The server flips the like state, so liking and un-liking share this call; the post
            // is then redrawn to refresh its count and the L or U option.
            var Res = Networking.Get<CommunitySuccessResponse<bool>>("api/community/post/like/toggle?PostId=" + PostId)
                .Result;
            if (Res.Success)
            {
                ShowFullPost(PostId);
            }
            else
            {
                FailWithError(Res.Error);
            }
        }
        catch
        {
            FailWithError("code kitten");
        }
    }
    /// <summary>
    /// Error screen used by most screens: n goes to Program.Main, y retries from the home screen,
    /// which reloads config and login, and any other key draws this same screen again.
    /// </summary>
    private static void FailWithError(string Message)
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community - FATAL ERROR");
        Console.WriteLine();
        Console.WriteLine("There was an error in EQ Community: "+Message);
        WriteControls(new Dictionary<string, string>
        {
            {"Y", "Try again 🔁 "},
            {"N", "Go back 👈 "}
        });
        var Choice = UiTools.InputBox();
        // Matches on KeyChar, so only lowercase y and n act.
        switch (Choice.KeyChar)
        {
            case 'n':
                Program.Main([]);
                break;
            case 'y':
                ShowCommunityHome();
                break;
            default:
                FailWithError(Message);
                break;
        }
    }
    /// <summary>
    /// First step of registration, reached when no login identifier is stored: y goes on to
    /// SelectName and CreateAccount, n goes back to Program.Main, other keys redraw this step.
    /// </summary>
    private static async void AccountSetup()
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community Setup - Part 1");
        Console.WriteLine();
        Console.WriteLine("You'll need to choose a username to use the EQ Community!");
        WriteControls(new Dictionary<string, string>
        {
            {"Y", "Create a profile 🆕 "},
            {"N", "Go back 👈 "}
        });
        var Choice = UiTools.InputBox();
        switch (Choice.KeyChar)
        {
            case 'n':
                Program.Main([]);
                break;
            case 'y':
                SelectName();
                break;
            default:
                AccountSetup();
                break;
        }
    }
    // Account setup Part 2
    private static void SelectName()
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community Setup - Part 2");
        Console.WriteLine();
        Console.WriteLine("Please choose a username to use the EQ Community!");
        WriteDivider();
        Console.WriteLine();
        WriteDivider();
        // Moving up two rows puts the cursor on the blank row between the dividers, where the
        // username is typed.
        Console.CursorTop -=2;
        CreateAccount(Console.ReadLine());
    }
    // Account setup Part 3
    private static void CreateAccount(string name)
    {
        Console.Clear();
        Console.WriteLine("EpicQuest Community Setup");
        Console.WriteLine();
        Console.WriteLine("Creating your account...");
        try
        {
            // The chosen name is URL-escaped into the register path, with null becoming empty.
            var result = Networking.Get<CommunitySuccessResponse<CommunityLogin>>("api/community/register/" + Uri.EscapeDataString(name ?? "")).Result;
            Console.Clear();
            if (result.Success)
            {
                Console.Clear();
                Console.WriteLine("EpicQuest Community Setup - Complete!");
                Console.WriteLine();
                Console.WriteLine("Welcome to the EQ Launcher Community! Press any key to continue");
                // Storing the LoginIdentifier before calling ShowCommunityHome makes that call
                // find it and log in, instead of sending the user back into setup.
                Config.SetString("EQCommunityLoginIdentifier", result.Item.LoginIdentifier);
                UiTools.InputBox();
                ShowCommunityHome();
            }
            else
            {
                Console.Clear();
                Console.WriteLine("EpicQuest Community Setup - Failure!");
                Console.WriteLine();
                Console.WriteLine("Failed to register you: "+result.Error+", Press any key to retry");
                UiTools.InputBox();
                // On failure nothing is stored, so ShowCommunityHome finds no identifier and
                // starts AccountSetup again.
                ShowCommunityHome();
            }
        }
        catch
        {
            Console.Clear();
            Console.WriteLine("EpicQuest Community Setup - Failure!");
            Console.WriteLine();
            Console.WriteLine("Failed to register you with an unknown error, Press any key to retry");
            UiTools.InputBox();
            ShowCommunityHome();
        }
    }
    // ==========================================================================

    /*
     *  Writes a selection of new boxes with Controls in a key container [key, desc].
     */

    public static void WriteControls(Dictionary<string, string> Controls)
    {
        WriteDivider();
        // Written counts the controls drawn so far, so the wrap check after the last control can
        // be skipped.
        var Written = 0;
        foreach (var Control in Controls)
        {
            Written++;
            // A control needs key length plus description length plus 4 columns from the cursor;
            // if that passes the window width, the cursor drops one box height, three rows, to the
            // left edge. At width 80 with the cursor at 60, key V and a 20-character text need 85,
            // so it wraps.
            if (Console.CursorLeft + Control.Key.Length + Control.Value.Length + 4 > Console.WindowWidth)
            {
                Console.CursorTop += 3;
                Console.CursorLeft = 0;
            }
            WriteControl(Control.Key, Control.Value);
            // WriteControl leaves the cursor on its box's bottom row; moving up two returns to the
            // top row, so the next box starts on the same row, beside this one.
            Console.CursorTop-=2;
            // The width test is repeated after drawing, with the current control's sizes, and
            // skipped after the last control so the closing divider is not pushed down an extra
            // row.
            if (Console.CursorLeft + Control.Key.Length + Control.Value.Length + 4 > Console.WindowWidth && Written != Controls.Count)
            {
                Console.CursorTop += 3;
                Console.CursorLeft = 0;
            }
        }
        

        // From the top row of the last boxes, WriteLine and two more rows put the cursor just
        // below their bottom row, where the closing divider goes.
        Console.WriteLine();
        Console.CursorTop += 2;
        WriteDivider();
    }
    
    
    
    
    
    
    
    
    
    
    /*
     *
     *  Sends feedback to the EQ team.
     *
     */
    private static void SendFeedback()
    {
        Console.Clear();
        Console.WriteLine("==Feedback");
        Console.WriteLine("Please enter your feedback message, then press [ENTER] when done!");
        WriteDivider();
        // Six newlines plus WriteLine's own give seven blank rows between the dividers; moving up
        // eight rows puts the cursor on the first of them.
        Console.WriteLine("\n\n\n\n\n\n");
        WriteDivider();
        Console.CursorTop -= 8;
        var Message = Console.ReadLine();
        Console.Clear();
        UiTools.WriteTitle();
        Console.WriteLine("Loading...");
        // Send to api
        try
        {
            // Feedback goes to the data endpoint rather than a community one, URL-escaped in the
            // query; success prints the server's Item text, and every outcome returns home after a
            // key press.
            var Result = Networking.Get<CommunitySuccessResponse<string>>("api/data/feedback?Message="+Uri.EscapeDataString(Message ?? "")).Result;
            if (!Result.Success)
            {
                Console.Clear();
                UiTools.WriteTitle();
                Console.ForegroundColor = ConsoleColor.Magenta;
                Console.WriteLine("Failed to send feedback! "+Result.Error);
                Console.WriteLine("[Press any key to go back.]");
                UiTools.InputBox();
                ShowCommunityHome();
                return;
            }
            Console.Clear();
            UiTools.WriteTitle();
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.WriteLine("Success! "+ Result.Item);
            Console.WriteLine("[Press any key to go back.]");
            UiTools.InputBox();
            ShowCommunityHome();
        }
        catch
        {
            Console.Clear();
            UiTools.WriteTitle();
            Console.WriteLine("Failed to send feedback! code: Ears");
            Console.WriteLine("[Press any key to go back.]");
            UiTools.InputBox();
            ShowCommunityHome();
        }
    }
    /// <summary>
    /// Draws a box five columns wide and three rows high at the cursor with the key in its middle,
    /// then "- " and the description to its right, and returns the column where the description
    /// ended.
    /// </summary>
    private static int WriteControl(string Key, string Desc)
    {
        // Write the border..
        Console.Write("╭");
        Console.Write("───");
        Console.Write("╮");
        Console.CursorTop++;
        // Each box row is five characters, so moving left five after stepping down returns to the
        // box's left edge.
        Console.CursorLeft -= 5;
        Console.Write("│");
        Console.Write("   ");
        Console.Write("│");
        Console.CursorTop++;
        Console.CursorLeft -= 5;
        Console.Write("╰");
        Console.Write("───");
        Console.Write("╯");
        // Back three columns and up one puts the cursor on the centre space of the middle row,
        // where the key is written.
        Console.CursorLeft -= 3;
        Console.CursorTop--;
        Console.Write(Key);
        // Two columns right skip the last space and the right edge, so the description starts
        // right after the box.
        Console.CursorLeft += 2;
        StringTools.WriteEmoji("- "+Desc);
        var Column = Console.CursorLeft;
        // Moving down one leaves the cursor on the box's bottom row, which WriteControls expects
        // before it moves up two.
        Console.CursorTop++;
        return Column;
    }

    public static void WriteDivider()
    {
        var DivStr = "";
        for (var i = 0; i < Console.WindowWidth; i++)
        {
            DivStr += "=";
        }
        Console.WriteLine(DivStr);
    }

    /// <summary>
    /// Builds the same full-width row of = as WriteDivider but returns it, so it can be passed to
    /// WriteAlert for the banner frame.
    /// </summary>
    public static string GetDivider()
    {
        var DivStr = "";
        for (var i = 0; i < Console.WindowWidth; i++)
        {
            DivStr += "=";
        }

        return DivStr;
    }

    private static void ShowPost(CommunityPost P)
    {
        // The title sits in the top border, and the dash count subtracts its length so the corner
        // lands in the last column; a title longer than width minus 3 makes the count negative,
        // and no dashes are added.
        var TopBorder = "╭─"+P.Title;
        for (var i = 0; i < Console.WindowWidth-("╭─"+P.Title).Length-1; i++)
        {
            TopBorder += "─";
        }
        TopBorder += "╮";
        Console.WriteLine(TopBorder);
        var Done = false;
        var Column = 0;
        var Index = 0;
        var EmptyLine = "│";
        for (var i = 0; i < Console.WindowWidth-2; i++)
        {
            EmptyLine += " ";
        }
        EmptyLine += "│";
        // Add an empty line under title
        Console.WriteLine(EmptyLine);
        // The body wraps exactly as in WriteContent, 72 characters per row at width 80, with
        // P.Content read on every pass.
        while (!Done)
        {
            // Write L Padding, line start and start padding.
            if (Column == 0)
            {
                Console.Write("│   ");
            }
            // Check if done < content len, if it is break, write the end padding, write the failure line [or content less] for what ever reads.
            if (Index >= P.Content.Length)
            {
                Done = true;
                break;
            }
            // Else:
            // Add to Column, check if Column is maxwidth -7, and write the end padding and end line
            Column++;
            if (Column == (Console.WindowWidth - 7))
            {
                Console.Write("   │");
            }
            // Check if Column <= max, continue.
            else if (Column <= Console.WindowWidth - 7)
            {
                // Add the character to the body.
                Console.Write(P.Content[Index++]);
            }
            // Check if Column == maxwidth-4, make a new line, write start of line and start padding.
            if (Column == Console.WindowWidth - 4)
            {
                Column = 0;
            }
        }
        // If it gets here, write the rest of the line.
        for (var i = Console.CursorLeft+1; i < Console.WindowWidth; i++)
        {
            Console.Write(" ");
        }
        Console.Write("│");
        Console.WriteLine();
        // Add empty line under
        Console.WriteLine(EmptyLine);
        var EndBorder = "╰";
        for (var i = 0; i < Console.WindowWidth-2; i++)
        {
            EndBorder += "─";
        }
        EndBorder += "╯";
        Console.WriteLine(EndBorder);
        // Likes and comments count
        var LikeLabel = " Likes";
        // Singular labels are used only for exactly one, so the footer reads 0 Likes, 1 Like, 2
        // Likes.
        if (P.LikeCount == 1)
        {
            LikeLabel = " Like";
        }

        // CommentCount returns 0 when its request fails, so a post still draws with a zero count.
        var Comments = CommentCount(P.CommunityPostId);
        var CommentLabel = " Comments";
        if (Comments == 1)
        {
            CommentLabel = " Comment";
        }

        // The creator's profile is fetched for every post drawn; GetProfile falls back to an
        // InvalidUser placeholder on a null response or an exception.
        var Creator = GetProfile(P.CreatorId).Result;
        Console.Write("@"+Creator.Username+" "+Creator.Emoji);
        if (Creator.IsAdmin)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write(" [ADMIN] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        if (Creator.IsModerator)
        {
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.Write(" [MODERATOR] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        if (Creator.IsWriteBanned)
        {
            UiTools.WriteAlertS(" [⚠️ user is banned ⚠️] ");
            Console.ForegroundColor = ConsoleColor.Magenta;
        }
        // Footer line: likes, comments and PostDate in DateTime's default text form for the
        // current culture.
        Console.Write("| "+ P.LikeCount+LikeLabel+" | "+Comments+CommentLabel+" | "+P.PostDate);
        Console.WriteLine();
    }

    private static int CommentCount(string PostId)
    {
        try
        {
            return Networking.Get<int>("api/community/comments/count/" + PostId, true).Result;
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// A null response becomes a placeholder post with an empty id and CreatorId "error";
    /// exceptions are not caught here and reach the caller's catch.
    /// </summary>
    public static async Task<CommunityPost> GetRandomPost()
    {
        var Result = await Networking.Get<CommunityPost>("api/community/random/today");
        if (Result == null)
        {
            return new CommunityPost
            {
                CommunityPostId = "",
                Content = "It looks like there weren't any posts today, maybe be the first? [|=3]",
                PostDate = DateTime.Now,
                Title = "Content not found",
                CreatorId = "error"
            };
        }
        return Result;
    }
    /// <summary>
    /// Same null fallback as GetRandomPost but with a not-found text; exceptions also propagate to
    /// the caller.
    /// </summary>
    public static async Task<CommunityPost> GetPost(string PostId)
    {
        var Result = await Networking.Get<CommunityPost>("api/community/"+PostId, true);
        if (Result == null)
        {
            return new CommunityPost
            {
                CommunityPostId = "",
                Content = "It looks like that post wasn't found! maybe create one? [|=3]",
                PostDate = DateTime.Now,
                Title = "Content not found",
                CreatorId = "error"
            };
        }
        return Result;
    }

    /// <summary>
    /// Unlike GetPost and GetLogin, this also catches exceptions: a null response and a failure
    /// both yield the same InvalidUser placeholder with id "error", so callers drawing a sender or
    /// creator need no catch of their own.
    /// </summary>
    public static async Task<CommunityProfile> GetProfile(string Id)
    {
        try
        {
            var Result = await Networking.Get<CommunityProfile>("api/community/profile/"+Id);
            if (Result == null)
            {
                return new CommunityProfile
                {
                    ProfileId = "error",
                    Bio = "Invalid Profile",
                    Username = "InvalidUser"
                };
            }
            
            return Result;
        }
        catch
        {
            return new CommunityProfile
            {
                ProfileId = "error",
                Bio = "Invalid Profile",
                Username = "InvalidUser"
            };
        }
        
    }

    /// <summary>
    /// Resolves the stored login identifier to a profile; a null response gives the placeholder
    /// with id "error" that ShowCommunityHome checks for, while exceptions propagate to its catch.
    /// </summary>
    public static async Task<CommunityProfile> GetLogin(string Id)
    {
        var Result = await Networking.Get<CommunityProfile>("api/community/login/"+Id, true);
        if (Result == null)
        {
            return new CommunityProfile
            {
                ProfileId = "error",
                Bio = "Invalid Profile",
                Username = "InvalidUser"
            };
        }
            
        return Result;
    }
}
