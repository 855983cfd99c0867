/*
 * Runs an endless console loop that drives an Edge browser through Selenium to scrape podcast data
 * and write it into the ByDate table through the shared mSQL object. Main reads the table, and
 * only on the machine whose name reduces to 10 does it hand off to Podcast, which repeats a fixed
 * cycle. Each cycle fills in missing YouTube links, copies Google Podcasts links, refreshes play
 * counts and scores from the anchor.fm dashboard, and in the evening inserts rows for new
 * episodes. One browser is shared across the steps and passed by ref, so a step may replace it or
 * log in again. A FirstTime flag returned by Update tells GetNewEpisodes whether it must log in
 * first. Random sleeps space out the cycles.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using DoHTML;
using HtmlAgilityPack;
using OpenQA.Selenium;
using OpenQA.Selenium.Edge;

namespace MeltaRix
{
    /// <summary>
    /// A VB-style module: every member is static, and the whole program shares the database object
    /// and random generator declared here.
    /// </summary>
    [StandardModule]
    sealed class Module1
    {
        /// <summary>
        /// A single database object, built once for a fixed host and the Podcast_Scores database,
        /// that every method uses to read and write the ByDate table.
        /// </summary>
        public static mSQL mSQL = new mSQL("sqlhost.example", "Podcast_Scores");

        /// <summary>
        /// One shared generator so that the wait and sleep lengths in Podcast vary from cycle to
        /// cycle.
        /// </summary>
        public static Random myRandom = new Random();

        /// <summary>
        /// Single-threaded apartment entry point; no step runs on another thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The outer loop only matters if an exception escapes; the finally block makes every
            // pass, failed or not, end with a one-minute pause.
            while (true)
            try
            {
                //Make New Window Large
                IntPtr WindowHandle = Process.GetCurrentProcess().MainWindowHandle;
                // Sets the console window to 900 by 1100 pixels at a fixed spot on the screen (see
                // Center).
                Center(WindowHandle, new Size(900, 1100));
                //Get Youtube List 
                DataTable YList;
                while (true)
                {
                    // Retries every five seconds until the ByDate query returns at least one row,
                    // because LookForYVideo indexes row 0 without checking.
                    YList = mSQL.GetDataTable("ByDate", "Date", "DESC", "", "", "", "", "", "", "", "");
                    if (Information.IsDBNull(YList))
                        YList = null;
                    if (YList != null)
                    {
                        if (YList.Rows.Count == 0)
                            YList = null;
                    }
                    if (YList != null)
                        break;
                    Thread.Sleep(5000);
                    Console.WriteLine("Could not get ByDate. Trying again");
                }
                // Strips every casing of "Do" from the machine name, so "DO10" becomes "10"; any
                // name that is not numeric after this falls back to "80".
                string Computer = Strings.Trim(My.MyProject.Computer.Name).Replace("Do", "").Replace("do", "").Replace("DO", "");
                if (!Versioned.IsNumeric(Computer))
                    Computer = "80";
                Console.WriteLine("Operating on Computer " + Computer);
                // Only machine 10 does the work. Podcast loops forever and catches its own
                // exceptions, so control normally never comes back here.
                if (Conversions.ToDouble(Computer) == 10.0)
                    Podcast(YList, 5, 300);
            }
            catch (Exception ex)
            {
                Console.WriteLine(":::::::::::::::::::: ERROR in Main " + ex.ToString() + " " + DateAndTime.Now.ToLongTimeString());
            }
            finally
            {
                // Reached after any exception, so a failing database or driver is not retried in a
                // tight loop.
                Thread.Sleep(60000);
            }
        }

        /// <summary>
        /// Visits the rows in the order given, skipping any whose YouTube column already holds a
        /// youtu.be link or whose date is today or later. It stops after the first row it updates
        /// or when the rows run out, so each call fills in at most one link. The table is the one
        /// Main loaded once, so rows inserted later are not seen here.
        /// </summary>
        public static void LookForYVideo(DataTable YList)
        {
            try
            {
                int index = 0;
                while (true)
                {
                    string url = Conversions.ToString(YList.Rows[index]["YouTube"]);
                    // The YouTube column holds a Google search URL until it has been replaced by a
                    // short youtu.be link. The check is case-insensitive.
                    if (!Strings.LCase(url).Contains("https://youtu.be/"))
                    {
                        object date = YList.Rows[index]["Date"];
                        // Only past episodes are searched; today's rows are left for a later
                        // cycle.
                        if (Conversions.ToDate(date).Date < DateAndTime.Today)
                        {
                            // A fresh browser is made for every search, because
                            // GetAddressOfFirstHitonGoogle always kills the driver it is given.
                            IWebDriver webDriver = new EdgeDriver();
                            string first = GetAddressOfFirstHitonGoogle(ref webDriver, url);
                            if (first.Contains("watch"))
                            {
                                string[] parts = first.Split(new char[] { '=' });
                                if (Information.UBound(parts, 1) > 0)
                                     first = "https://youtu.be/" + parts[1];
                            }
                            // Rejects the two failure results of GetAddressOfFirstHitonGoogle: the
                            // "...watchERROR" link produced when the guest's name is not on the
                            // page, and the original search URL returned on an exception.
                            if (!Strings.LCase(first).Contains("error") & !Strings.LCase(first).Contains("search"))
                            {
                                // Passes the old search URL as the match value for the YouTube
                                // column, so the row's search URL is overwritten with the new
                                // link.
                                mSQL.UpdateValue("ByDate", "YouTube", first, "YouTube", url, "", "", "", "");
                            }
                            else
                            {
                                // A failed search moves on to the next row instead of retrying the
                                // same one.
                                ++index;
                                if (index < YList.Rows.Count)
                                    continue;
                            }
                        }
                        else
                        {
                            ++index;
                            if (index < YList.Rows.Count)
                                continue;
                        }
                    }
                    // Reached after an update, after a failed or skipped last row, or when the
                    // current row already has a youtu.be link, so such a row also ends the scan.
                    break;
                }
            }
            catch (Exception ex)
            {
                Console.BackgroundColor = ConsoleColor.DarkRed;
                Console.WriteLine(ex.ToString());
                Console.BackgroundColor = ConsoleColor.Black;
            }
        }

        /// <summary>
        /// Runs one cycle, then sleeps, forever. Each cycle builds a browser, runs LookForYVideo,
        /// UpDateDownload and Update, and between 17:00 and 21:59 also runs GetNewEpisodes. It then
        /// waits a random 0 to Wait minutes. Errors are logged, and the finally block always
        /// disposes the browser and sleeps before the next cycle.
        /// </summary>
        public static void Podcast(DataTable YList, int Wait, int Sleep)
        {
            EdgeDriver myDriver = null;
            while (true)
            try
            {
                // A new browser each cycle; the finally block disposes it, so none carries over.
                myDriver = SetDriver();
                Console.BackgroundColor = ConsoleColor.DarkBlue;
                Console.WriteLine(":::::::::::::::::::: Looking for YouTube Videos ");
                Console.BackgroundColor = ConsoleColor.Black;
                // Uses its own short-lived browsers, not myDriver.
                LookForYVideo(YList);
                Console.BackgroundColor = ConsoleColor.DarkBlue;
                Console.WriteLine(":::::::::::::::::::: Starting to updating downloads at " + DateAndTime.Now.ToLongTimeString() + " ::::::::::::::");
                Console.BackgroundColor = ConsoleColor.Black;
                // A ref argument must be a variable of the exact parameter type, so the EdgeDriver
                // is copied into an IWebDriver variable and cast back, keeping any driver the
                // callee swapped in.
                IWebDriver driver1 = myDriver;
                UpDateDownload(ref driver1);
                myDriver = (EdgeDriver)driver1;
                Console.BackgroundColor = ConsoleColor.DarkBlue;
                Console.WriteLine(":::::::::::::::::::: Starting to update podcasts at " + DateAndTime.Now.ToLongTimeString() + " ::::::::::::::");
                Console.BackgroundColor = ConsoleColor.Black;
                IWebDriver driver2 = myDriver;
                bool FirstTime = Update(ref driver2, 0);
                myDriver = (EdgeDriver)driver2;
                Console.BackgroundColor = ConsoleColor.DarkBlue;
                Console.WriteLine(":::::::::::::::::::: Starting to get new podcasts at " + DateAndTime.Now.ToLongTimeString() + " ::::::::::::::");
                Console.BackgroundColor = ConsoleColor.Black;
                // New episodes are looked for only when the hour is 17 through 21.
                if (DateAndTime.Now.Hour > 16 & DateAndTime.Now.Hour < 22)
                {
                    IWebDriver driver3 = myDriver;
                    GetNewEpisodes(ref driver3, FirstTime);
                    myDriver = (EdgeDriver)driver3;
                }
                Console.BackgroundColor = ConsoleColor.DarkBlue;
                Console.WriteLine(":::::::::::::::::::: Waiting Podcast for " + Conversions.ToString(Wait) + " minutes ::");
                Console.BackgroundColor = ConsoleColor.Black;
                // Random wait between 0 and Wait minutes. With Wait 5 and a draw of 0.4, that is 2
                // minutes, or 120000 ms.
                Thread.Sleep(checked((int)Math.Round(myRandom.NextDouble() * Wait * 60.0 * 1000.0)));
            }
            catch (Exception ex)
            {
                Console.BackgroundColor = ConsoleColor.DarkRed;
                Console.WriteLine(":::::::::::::::::::: Error in Podcast at " + DateAndTime.Now.ToLongTimeString() + " " + ex.ToString() + "::::::::::::::");
                Console.BackgroundColor = ConsoleColor.Black;
            }
            finally
            {
                // Runs even after an exception, so a half-used browser is always shut down before
                // sleeping.
                KillDriver(ref myDriver, "Podcast");
                // Whole minutes, at least 5. With Sleep 300, a draw of 0.5 gives 150 minutes,
                // while a draw of 0.01 gives 3 and is raised to 5.
                double Minutes = Conversion.Int(Math.Max(5.0, myRandom.NextDouble() * Sleep));
                Console.BackgroundColor = ConsoleColor.DarkBlue;
                Console.WriteLine(":::::::::::::::::::: Sleeping Podcast for " + Conversions.ToString(Minutes) + " minutes ::");
                Console.BackgroundColor = ConsoleColor.Black;
                Thread.Sleep(checked((int)Math.Round(Minutes * 60.0 * 1000.0)));
            }
        }

        /// <summary>
        /// Shuts the browser down and ignores every error, including a null driver or one that is
        /// already closed, so it can be called from finally blocks without throwing.
        /// </summary>
        public static void KillDriver(ref EdgeDriver myDriver, string whichone)
        {
            try
            {
                Console.BackgroundColor = ConsoleColor.DarkBlue;
                Console.WriteLine(":::::::::::::::::::: Closing " + whichone + " at " + DateAndTime.Now.ToLongTimeString() + " ::");
                Console.BackgroundColor = ConsoleColor.Black;
                // Close, Quit and Dispose run in this order; if one throws, the later ones are
                // skipped.
                myDriver.Close();
                myDriver.Quit();
                myDriver.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds an Edge browser whose element searches wait up to five minutes and whose page
        /// loads get 300 extra seconds.
        /// </summary>
        public static EdgeDriver SetDriver()
        {
            IWebDriver webDriver = new EdgeDriver();
            // Every FindElement that finds nothing blocks for up to five minutes before throwing,
            // and Login depends on that throw to report failure.
            webDriver.Manage().Timeouts().ImplicitWait = new TimeSpan(0, 5, 0);
            // Adds 300 seconds to whatever page-load timeout the driver starts with, rather than
            // setting a fixed value.
            webDriver.Manage().Timeouts().PageLoad = webDriver.Manage().Timeouts().PageLoad.Add(TimeSpan.FromSeconds(300.0));
            return (EdgeDriver)webDriver;
        }

        /// <summary>
        /// Loads ByDate newest first and, from row start onward, refreshes the play count, age in
        /// days and score of every episode not updated in the last 300 minutes. It returns whether
        /// the browser is still logged in, which is false after any successful read and true after
        /// the browser was rebuilt, for GetNewEpisodes to use.
        /// </summary>
        public static bool Update(ref IWebDriver myDriver, int start)
        {
            // True means the next Login must type in the credentials.
            bool FirstTime = true;
            try
            {
                DataTable dataTable = mSQL.GetDataTable("ByDate", "Date", "DESC", "", "", "", "", "", "", "", "");
                int days = 0;
                int plays = 0;
                string doID = "";
                int endIndex = dataTable.Rows.Count - 1;
                for (int rowIndex = start; rowIndex <= endIndex; ++rowIndex)
                {
                    doID = Strings.Trim(Conversions.ToString(dataTable.Rows[rowIndex]["DoID"]));
                    bool due = true;
                    // A row with no Updated value is always due.
                    object updated = mSQL.GetValue("ByDate", "Updated", "DoID", doID);
                    if (!Information.IsDBNull(updated))
                    {
                        // Parsing the string form of Now drops the fraction of a second, matching
                        // the precision of the stored Updated text.
                        DateTime now = DateTime.Parse(Conversions.ToString(DateAndTime.Now));
                        TimeSpan timeSpan = now.Subtract(DateTime.Parse(Conversions.ToString(updated)));
                        timeSpan = timeSpan.Duration();
                        // Duration makes the gap absolute, so an Updated value up to 300 minutes
                        // in the future also skips the row.
                        if (timeSpan.TotalMinutes < 300.0)
                            due = false;
                    }
                    if (due)
                    {
                        string url = "https://anchor.fm/dashboard/episode/" + doID;
                         EdgeDriver driver = (EdgeDriver)myDriver; 
                         // Login reports false only when navigating or filling the form throws.
                         // The updated driver is copied back before the result is used.
                         bool LoggedIn = Login(url, ref driver, FirstTime);
                         myDriver = driver;
                         if (LoggedIn)
                        {
                            plays = GetResult(ref driver);
                           myDriver = driver; 
                            if (!Versioned.IsNumeric(plays))
                                plays = 0;
                            // A read of zero means GetResult gave up. The browser is rebuilt,
                            // FirstTime is set back to true so the next row logs in again, and the
                            // row is skipped without touching its scores.
                            if (plays > 0)
                            {
                                mSQL.UpdateValue("ByDate", "R", Conversions.ToString(plays), "DoID", doID, "", "", "", "");
                                FirstTime = false;
                            }
                            else
                            {
                                // Called on the interface directly, so an exception here escapes
                                // to the catch below and ends the whole pass.
                                myDriver.Close();
                                myDriver.Quit();
                                myDriver.Dispose();
                                Console.WriteLine(doID + " Abandoning >>>>>>>>");
                                Thread.Sleep(5000);
                                myDriver = SetDriver();
                                FirstTime = true;
                                continue;
                            }
                            // Whole days since the episode date, rounded down; a future date gives
                            // a negative count and skips the scoring below.
                            TimeSpan timeSpan1 = DateAndTime.Now - Conversions.ToDate(dataTable.Rows[rowIndex]["Date"]);
                            days = checked((int)Conversion.Int(timeSpan1.TotalDays));
                            bool scored = false;
                            if (!(days < 0))
                            {
                                mSQL.UpdateValue("ByDate", "Days", Conversions.ToString(days), "DoID", doID, "", "", "", "");
                                if (plays > 0)
                                {
                                    // Score is the floor of plays / log10(days + 2) × 3. For 100
                                    // plays at 8 days, log10(10) = 1, giving 300; at 0 days,
                                    // log10(2) ≈ 0.301, giving 996.
                                    double score = Conversion.Int(plays / Math.Log10(days + 2) * 3.0);
                                    mSQL.UpdateValue("ByDate", "Score", Conversions.ToString(score), "DoID", doID, "", "", "", "");
                                    mSQL.UpdateValue("ByDate", "Updated", Conversions.ToString(DateAndTime.Now), "DoID", doID, "", "", "", "");
                                    Console.BackgroundColor = ConsoleColor.DarkBlue;
                                    Console.WriteLine(doID + " " + Conversions.ToString(plays) + " " + Conversions.ToString(score) + " " + Conversions.ToString(days) + " " + Conversions.ToString(dataTable.Rows[rowIndex]["Date"]) + " " + DateAndTime.Now.ToLongTimeString() + " ************************ ");
                                    Console.BackgroundColor = ConsoleColor.Black;
                                    scored = true;
                                }
                            }
                            // Reached only when days is negative. It falls back to the stored R
                            // value and writes Days, and writes Score only if days is not
                            // negative, so Updated stays unchanged and the row is due again next
                            // time.
                            if (!scored)
                            {
                                TimeSpan timeSpan2 = DateAndTime.Now - Conversions.ToDate(dataTable.Rows[rowIndex]["Date"]);
                                days = checked((int)Conversion.Int(timeSpan2.TotalDays));
                                // Reads the previously stored play count instead of the fresh one.
                                plays = Conversions.ToInteger(mSQL.GetValue("ByDate", "R", "DoID", doID));
                                object date = dataTable.Rows[rowIndex]["Date"];
                                if (Information.IsDBNull(days))
                                    days = Conversions.ToInteger("");
                                if (Information.IsDBNull(plays))
                                    plays = Conversions.ToInteger("");
                                if (Information.IsDBNull(date))
                                    date = "";
                                if (Versioned.IsNumeric(days))
                                {
                                    mSQL.UpdateValue("ByDate", "Days", Conversions.ToString(days), "DoID", doID, "", "", "", "");
                                    if (Versioned.IsNumeric(plays) & !(days < 0))
                                    {
                                        double score = Conversion.Int(plays / Math.Log10(days + 2) * 3.0);
                                        mSQL.UpdateValue("ByDate", "Score", Conversions.ToString(score), "DoID", doID, "", "", "", "");
                                    }
                                }
                                Console.BackgroundColor = ConsoleColor.DarkBlue;
                                Console.WriteLine(doID + " " + Conversions.ToString(plays) + " " + Conversions.ToString(days) + " " + Conversions.ToString(date) + " " + DateAndTime.Now.ToLongDateString() + " ??????????????? ");
                                Console.BackgroundColor = ConsoleColor.Black;
                            }
                        }
                        else
                        {
                            Console.BackgroundColor = ConsoleColor.DarkRed;
                            Console.WriteLine(doID + " Error Login >>>>>>>>");
                            Console.BackgroundColor = ConsoleColor.Black;
                        }
                    }
                    else
                    {
                        Console.BackgroundColor = ConsoleColor.DarkBlue;
                        Console.WriteLine(doID + " Skipping >>>>>>>>");
                        Console.BackgroundColor = ConsoleColor.Black;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.BackgroundColor = ConsoleColor.DarkRed;
                Console.WriteLine(ex.ToString());
                Console.BackgroundColor = ConsoleColor.Black;
            }
            // Also returned after an exception, giving the login state at the point the pass
            // stopped.
            return FirstTime;
        }

        /// <summary>
        /// Opens url in the given browser and, only when FirstTime is set, fills in the email and
        /// password inputs, matched by id substring, and submits. Any exception, including the
        /// five-minute implicit wait running out, returns false. When FirstTime is false, true only
        /// means the navigation did not throw.
        /// </summary>
        public static bool Login(string url, ref EdgeDriver mydriver, bool FirstTime)
        {
            bool loggedIn;
            try
            {
                mydriver.Navigate().GoToUrl(url);
                // Without this step the page is used as it loads, relying on a login done earlier
                // in the same browser.
                if (FirstTime)
                {
                    IWebElement emailField = mydriver.FindElement(By.XPath("//input[contains(@id, 'email')]"));
                    IWebElement passwordField = mydriver.FindElement(By.XPath("//input[contains(@id, 'password')]"));
                    emailField.Clear();
                    emailField.SendKeys("host@mail.example");
                    passwordField.Clear();
                    passwordField.SendKeys("PASSWORD_PLACEHOLDER");
                    mydriver.FindElement(By.XPath("//button[contains(@type, 'submit')]")).Submit();
                }
                // Submitting does not confirm the login; a wrong password still returns true here.
                loggedIn = true;
            }
            catch (Exception)
            {
                loggedIn = false;
            }
            return loggedIn;
        }

        /// <summary>
        /// An interactive routine: it loads a Google results page, waits ten seconds, prints the
        /// page body and each '/'-separated piece of it, and pauses for Enter after each.
        /// </summary>
        public static void GoogleSearch(EdgeDriver myDriver, string SearchString)
        {
            myDriver.Navigate().GoToUrl($"https://www.google.com/search?q={SearchString}");
            Thread.Sleep(10000);
            HTML myHTML = new HTML(myDriver.PageSource);
            string SAnswer = myHTML.GetOneOuter("body");
            Console.WriteLine(SAnswer);
            // Blocks until a key line is entered, so this routine cannot run unattended.
            Console.ReadLine();
            string[] SAnswers = SAnswer.Split(new char[] { '/' });
            int endIndex = Information.UBound(SAnswers, 1);
            for(int i = 0; i <= endIndex; ++i)
            {
                Console.WriteLine(SAnswers[i]);
                Console.ReadLine();
            }
            // Extracts the text after the first "href=" marker as the HTML helper defines it.
            string AnswerString = myHTML.GetStringInBetween(ref SAnswer, "href=");
            Console.WriteLine(SAnswer.Contains("href="));
            Console.WriteLine(AnswerString[1]);
        }

        /// <summary>
        /// A second login form variant with different input ids. It takes the user and password as
        /// arguments, and errors are only printed, so the caller cannot tell whether it worked.
        /// </summary>
        public static void Login(string url, ref EdgeDriver mydriver, string user, string pass, string buttontext)
        {
            try
            {
                mydriver.Navigate().GoToUrl(url);
                IWebElement emailField = mydriver.FindElement(By.XPath("//input[contains(@id, 'emailInput')]"));
                IWebElement passwordField = mydriver.FindElement(By.XPath("//input[contains(@id, 'txtPasswword')]"));
                emailField.Clear();
                emailField.SendKeys(user);
                passwordField.Clear();
                passwordField.SendKeys(pass);
                mydriver.FindElement(By.XPath("//button[contains(@type, 'submit')]")).Submit();
            }
            catch (Exception ex)
            {
                // Swallowed, so GetAudioBurst goes on to read whatever page is showing.
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Polls the page once a second for the number just before " Total number of plays". It
        /// gives up and returns 0 after 61 unsuccessful reads, and Update treats 0 as failure.
        /// </summary>
        public static int GetResult(ref EdgeDriver myDriver)
        {
            int tries = 0;
            string digits;
            while (true)
            {
                Thread.Sleep(1000);
                digits = "";
                string page = myDriver.PageSource;
                // Everything before the first match of the marker. If the marker is absent, this
                // is the whole page.
                string beforePlays = Regex.Split(page, " Total number of plays")[0];
                int lastIndex = beforePlays.Length - 1;
                // Walks backwards from the end and collects digits until the first non-digit. For
                // "...>1234 Total number of plays" this collects "4321".
                for (int index = lastIndex; index >= 0; index += -1)
                {
                    if (Versioned.IsNumeric(beforePlays.ElementAt(index)))
                        digits += Conversions.ToString(beforePlays.ElementAt(index));
                    else
                        break;
                }
                // An empty string is not numeric, so a page that has not rendered the count yet
                // keeps the loop going.
                if (Versioned.IsNumeric(digits))
                    break;
                else if (tries < 60)
                {
                    ++tries;
                    Console.WriteLine(Conversions.ToString(tries) + " " + digits);
                }
                else
                {
                    // After 60 retries, 0 stands for "not found".
                    digits = "0";
                    break;
                }
            }
            // Undoes the backward collection: "4321" becomes 1234.
            digits = Strings.StrReverse(digits);
            return Conversions.ToInteger(digits);
        }

        /// <summary>
        /// Opens a fixed show page, waits ten seconds for it to render, and builds an episode link
        /// from the text the HTML helper finds between "/episode/" and "&gt;&lt;h4 class=".
        /// </summary>
        public static string GetSpotify(ref IWebDriver myDriver)
        {
            string url = "https://open.spotify.com/show/SHOW_ID_PLACEHOLDER";
            myDriver.Navigate().GoToUrl(url);
            Thread.Sleep(10000);
            HTML html = new HTML(myDriver.PageSource);
            string Body = html.GetOneOuter("body");
            // Whatever this returns is used as the id, without any check.
            string episodeID = html.GetStringInBetween(ref Body, "/episode/", "><h4 class=");
            string Spotify = "https://open.spotify.com/episode/" + episodeID;
            return Spotify;
        }

        /// <summary>
        /// Same pattern as GetSpotify for the show's anchor.fm page: it takes the episode path
        /// after the episode prefix, removes quotes and spaces, and joins it back onto the prefix.
        /// </summary>
        public static string GetAnchor(ref IWebDriver myDriver)
        {
            string url = "https://anchor.fm/samplepodcast";
            myDriver.Navigate().GoToUrl(url);
            Thread.Sleep(10000);
            HTML html = new HTML(myDriver.PageSource);
            string Body = html.GetOneOuter("body");
            // Quotes are removed because the extracted span ends inside an attribute value.
            string episodePath = html.GetStringInBetween(ref Body, "https://anchor.fm/samplepodcast/episodes/", "data-vars-outbound-link=").Replace("\"", "");
            string Anchor = "https://anchor.fm/samplepodcast/episodes/" + Strings.Trim(episodePath);
            return Anchor;
        }

        /// <summary>
        /// Opens a fixed Google Podcasts feed and returns the href of the first node the HTML
        /// helper matches with the given attribute markers, with relative "./" paths made absolute.
        /// It returns "None" when no node matches.
        /// </summary>
        public static string GetGoogle(ref IWebDriver myDriver)
        {
            string url = "https://podcasts.google.com/feed/FEED_ID_PLACEHOLDER==";
            myDriver.Navigate().GoToUrl(url);
            Thread.Sleep(10000);
            HTML html = new HTML(myDriver.PageSource);
            HtmlNode[] nodesContaining = html.GetNodesContaining("body", "D9uPgd", "jsname", "ma59G");
            int endIndex = nodesContaining.Count() - 1;
            // The loop body returns on its first pass, so only the first node is ever used.
            for (int index = 0; index <= endIndex; ++index)
            {
                string outerHtml = nodesContaining[index].OuterHtml;
                return html.GetStringInBetween(ref outerHtml, "href=", " data").Replace("./", "https://podcasts.google.com/");
            }
            return "None";
        }

        public static string GetAddressOfFirstHitonGoogle(ref IWebDriver myDriver, string mySearch)
        {
            try
            {
                myDriver.Navigate().GoToUrl(mySearch);
                Thread.Sleep(10000);
                HTML html = new HTML(myDriver.PageSource);
                string Body = html.GetOneOuter("body");
                string video = "ERROR";
                // Expects the URL to end in "+First+Last+YouTube", the form GetNewEpisodes builds.
                // Splitting on '+' places the first name two before the last piece and the last
                // name just before it, both with commas removed.
                string[] words = mySearch.Split(new char[] { '+' });
                // A URL with fewer than three '+' pieces gives a negative index; the exception is
                // caught and the search URL is returned.
                string guestFirstName = words[Information.UBound(words, 1) - 2].Replace(",", "");
                string guestLastName = words[Information.UBound(words, 1) - 1].Replace(",", "");
                // Both names must occur in the page as written; case is not ignored.
                if (Body.Contains(guestFirstName) & Body.Contains(guestLastName))
                {
                    video = html.GetStringInBetween(ref Body, "https://www.youtube.com/watch?", "data-ved=");
                    string[] parts = video.Split(new char[] { ' ' });
                    video = parts[0].Replace("\"", "");
                }
                // The link keeps its "v=..." query but loses the '?'. LookForYVideo relies only on
                // the part after '=' so it can rebuild a youtu.be link.
                return "https://www.youtube.com/watch" + video;
            }
            catch (Exception)
            {
                // Returning the input, which contains "search", makes LookForYVideo treat the
                // lookup as failed.
                return mySearch;
            }
            finally
            {
                // The driver is unusable once this returns, which is why LookForYVideo creates one
                // for each call.
                EdgeDriver driver = (EdgeDriver)myDriver;
                KillDriver(ref driver, "Google");
                myDriver = driver;
            }
        }

        /// <summary>
        /// Logs in to the AudioBurst highlights page with the second Login variant and returns the
        /// body HTML of whatever page is showing afterwards.
        /// </summary>
        public static string GetAudioBurst(ref IWebDriver myDriver)
        {
            string url = "https://creators.audioburst.com/highlights";
            EdgeDriver driver = (EdgeDriver)myDriver;
            Login(url, ref driver, "host@mail.example", "PASSWORD_PLACEHOLDER", "");
            myDriver = driver;
            HTML html = new HTML(myDriver.PageSource);
            string Body = html.GetOneOuter("body");
            return Body;
        }

        /// <summary>
        /// Opens a fixed YouTube playlist, waits ten seconds, and returns the page body HTML.
        /// </summary>
        public static string GetYouTube(ref IWebDriver myDriver)
        {
            string url = "https://www.youtube.com/playlist?list=PLAYLIST_ID_PLACEHOLDER";
            myDriver.Navigate().GoToUrl(url);
            Thread.Sleep(10000);
            HTML html = new HTML(myDriver.PageSource);
            string Body = html.GetOneOuter("body");
            return Body;
        }

        /// <summary>
        /// Reads the episode list on the anchor.fm dashboard and inserts a full ByDate row for each
        /// episode id not yet stored. Each new row is filled with a category, description, search
        /// links, and Spotify, anchor.fm and Google links, so the browser is navigated away several
        /// times for each new episode. Any exception ends the whole pass, leaving the rows inserted
        /// so far.
        /// </summary>
        public static void GetNewEpisodes(ref IWebDriver myDriver, bool FirstTime)
        {
            try
            {
                string url = "https://anchor.fm/dashboard/episodes/";
                int tries;
                // Login is needed only when Update left the browser logged out; otherwise the
                // dashboard is opened directly.
                if (FirstTime)
                {
                    EdgeDriver driver = (EdgeDriver)myDriver;
                    Login(url, ref driver, true);
                    myDriver = driver; 
                }
                else
                    myDriver.Navigate().GoToUrl(url);
                tries = 0;
                HTML html;
                HtmlNode listNode;
                // Waits ten seconds per try and gives up after 60 retries, about ten minutes,
                // leaving listNode null.
                while (true)
                {
                    myDriver.Manage().Window.Maximize();
                    Thread.Sleep(10000);
                    html = new HTML(myDriver.PageSource);
                    listNode = html.GetNodeContaining("body", "css-urc5lr", "class", "css-urc5lr");
                    if (listNode != null || tries >= 60)
                        break;
                    ++tries;
                    
                }
                HtmlNode[] children = html.GetChildNodes(listNode);
                // Starts with one empty slot. Each accepted entry fills the last slot and the
                // array grows by one, so there is always one spare slot at the end.
                string[] newEpisodes = new string[1];
                int endIndex = children.Length - 1;
                for (int index = 0; index <= endIndex; ++index)
                {
                    string episodeHtml = children[index].OuterHtml;
                    // Entries scheduled for later are skipped.
                    if (!Strings.LCase(episodeHtml).Contains("scheduled for"))
                    {
                        string episode = html.GetStringInBetween(ref episodeHtml, "episode-", "navigate to podcast episode:");
                        string[] parts = episode.Split(new char[] { ' ' });
                        episode = parts[0].Replace("\"", "");
                        string titleHtml = Strings.Trim(html.GetStringInBetween(ref episodeHtml, "navigate to podcast episode:", "</div></div><div class="));
                        string[] titleParts = titleHtml.Split(new char[] { '>' });
                        string episodeTitle = titleParts[0];
                        // " DOD " joins the id and the title so they can be split apart again
                        // below; a title that itself contains " DOD " would be cut at that point.
                        episode = episode + " DOD " + episodeTitle;
                        if (!episode.Contains("ERROR"))
                        {
                            newEpisodes[Information.UBound(newEpisodes, 1)] = episode;
                            // CopyArray keeps the existing items and adds the next empty slot.
                            newEpisodes = (string[])Utils.CopyArray(newEpisodes, new string[newEpisodes.Length + 1]);
                        }
                    }
                }
                // UBound 0 means only the spare slot exists and nothing was found. Otherwise the
                // spare slot is cut off; two episodes give a length of 3, trimmed to 2.
                if (Information.UBound(newEpisodes, 1) > 0)
                {
                    newEpisodes = (string[])Utils.CopyArray(newEpisodes, new string[Information.UBound(newEpisodes, 1)]);
                    int endIndex2 = Information.UBound(newEpisodes, 1);
                    for (int index = 0; index <= endIndex2; ++index)
                    {
                        // idAndTitle[0] is the episode id and idAndTitle[1] is the title.
                        string[] idAndTitle = Regex.Split(newEpisodes[index], " DOD ");
                        DataTable dataTable = mSQL.GetDataTable("ByDate", "", "ASC", "DoID", idAndTitle[0], "", "", "", "", "", "");
                        if (dataTable != null)
                        {
                            if (dataTable.Rows.Count == 0)
                                dataTable = null;
                        }
                        // Only ids with no matching row get a new row. The 14 slots are filled in
                        // below, and index positions must match the table's column order for
                        // InsertData.
                        if (dataTable == null)
                        {
                            object[] row = new object[14]
                            {
                                idAndTitle[0],
                                idAndTitle[1],
                                null,
                                2,
                                Conversions.ToDate(DateAndTime.Now.ToShortDateString()),
                                2,
                                250,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null,
                                null
                            };
                            // A second lookup by DoID; the row is inserted only if the trimmed
                            // stored id differs from the new id. A missing value counts as an
                            // empty string.
                            object keptDoID = mSQL.GetValue("ByDate", "DoID", "DoID", Conversions.ToString(row[0]));
                            if (Information.IsDBNull(keptDoID))
                                keptDoID = "";
                            row[2] = "";
                            // Compares the trimmed strings case-sensitively (the false argument
                            // means a binary comparison).
                            if (Operators.CompareString(Strings.Trim(Conversions.ToString(keptDoID)), Strings.Trim(Conversions.ToString(row[0])), false) != 0)
                            {
                                string title = Strings.LCase(Conversions.ToString(row[1]));
                                // The first matching group wins, in the order Social, Life,
                                // Physical. "neuro engineering" becomes Life, and "bioengineering"
                                // never reaches the engineering test. A title matching nothing
                                // leaves the category empty, and the description is tried later.
                                if (title.Contains("philosophy") | title.Contains("economics"))
                                    row[2] = "Social";
                                else if (title.Contains("neuro") | title.Contains("bioengineering") | title.Contains("therapeutic"))
                                    row[2] = "Life";
                                else if (title.Contains("physics") | title.Contains("computer") | title.Contains("engineering"))
                                    row[2] = "Physical";
                                url = "https://anchor.fm/dashboard/episode/" + Conversions.ToString(row[0]);
                                myDriver.Navigate().GoToUrl(url);
                                HtmlNode descriptionNode;
                                tries = 0;
                                // Polls once a second, up to 61 times, for the description node.
                                while (true)
                                {
                                    Thread.Sleep(1000);
                                    html = new HTML(myDriver.PageSource);
                                    descriptionNode = html.GetNodeContaining("body", "css-qf46r9", "class", "css-qf46r9");
                                    if (descriptionNode != null || tries >= 60)
                                        break;
                                    ++tries;
                                    Console.WriteLine(">" + Conversions.ToString(tries));
                                }
                                // If the node never appeared, this throws and the outer catch ends
                                // the pass without inserting.
                                string descriptionHtml = descriptionNode.OuterHtml;
                                string descriptionText = html.GetStringInBetween(ref descriptionHtml, "><div><p>", "</p>");
                                // Stored as eight hours before now.
                                row[11] = DateAndTime.Now.AddHours(-8.0);
                                row[12] = GetAnchor(ref myDriver);
                                row[7] = descriptionText;
                                if (Operators.CompareString(Conversions.ToString(row[2]), "", false) == 0)
                                {
                                    string description = Strings.LCase(Conversions.ToString(row[7]));
                                    if (description.Contains("philosophy") | description.Contains("economics"))
                                        row[2] = "Social";
                                    else if (description.Contains("neuro") | description.Contains("bioengineering") | description.Contains("therapeutic"))
                                        row[2] = "Life";
                                    else if (description.Contains("physics") | description.Contains("computer") | description.Contains("engineering"))
                                        row[2] = "Physical";
                                }
                                // Needs at least three words and uses the second and third as the
                                // guest's first and last names. For "Ep12 First Last, topic" this
                                // gives "First" and "Last,". The comma is removed only in the
                                // Google query in row[9], whose "+First+Last+YouTube" ending is
                                // what GetAddressOfFirstHitonGoogle splits back apart.
                                string[] words = Conversions.ToString(row[1]).Split(new char[] { ' ' });
                                if (Information.UBound(words, 1) > 1)
                                {
                                    row[9] = "https://www.google.com/search?q=Sample+Podcast+Jane+Host+" + words[1] + "+" + words[2].Replace(",", "") + "+YouTube";
                                    row[8] = "http://search.audioburst.com/search?q=" + words[1] + "+" + words[2];
                                }
                                row[10] = GetSpotify(ref myDriver);
                                row[13] = GetGoogle(ref myDriver);
                                // Inserts the 14 values in slot order; slots never filled stay
                                // null.
                                mSQL.InsertData(row, "ByDate");
                            }
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                Console.BackgroundColor = ConsoleColor.DarkRed;
                Console.WriteLine(ex.ToString());
                Console.BackgroundColor = ConsoleColor.Black;
            }
        }

        /// <summary>
        /// Reads the episode list from a Google Podcasts feed and, for each episode matched to a
        /// ByDate row by guest name, overwrites its Anchor and Google columns. It changes only rows
        /// whose Anchor column already holds more than two characters. One malformed entry is
        /// logged and skipped without stopping the rest.
        /// </summary>
        public static void UpDateDownload(ref IWebDriver myDriver)
        {
            try
            {
                string url = "https://podcasts.google.com/feed/FEED_ID_PLACEHOLDER";
                myDriver.Navigate().GoToUrl(url);
                int tries = 0;
                HTML html;
                HtmlNode listNode;
                while (true)
                {
                    Thread.Sleep(1000);
                    html = new HTML(myDriver.PageSource);
                    // Polls once a second, up to 61 times, for the list node marked by these
                    // attribute values.
                    listNode = html.GetNodeContaining("body", "list", "jsname", "quCAxd");
                    if (listNode != null || tries >= 60)
                        break;
                    ++tries;
                    Console.WriteLine(tries);
                }
                HtmlNode[] children = html.GetChildNodes(listNode);
                string[] episode = { "", "" };
                Console.WriteLine("Children = " + Conversions.ToString(children.Count()));
                int endIndex = children.Length - 1;
                // Steps by two, so only every other child node is read.
                for (int index = 0; index <= endIndex; index += 2)
                {
                    string episodeHtml = children[index].OuterHtml;
                    // A per-entry try, so a missing marker or a short title only skips that entry.
                    try
                    {
                        string googleLink = html.GetStringInBetween(ref episodeHtml, "href=", " data").Replace("./", "https://podcasts.google.com/");
                        string text = html.GetStringInBetween(ref episodeHtml, "e3ZUqe", "</div>");
                        string[] parts = text.Split(new char[] { '>' });
                        episode[0] = Strings.Trim(parts[1]);
                        episode[0] = episode[0].Replace("&amp; ", "& ");
                        parts = episode[0].Split(new char[] { ' ' });
                        // Keeps the second and third words of the title as the guest name. "Ep5
                        // First Last on X" becomes "First Last", matching how GetNewEpisodes reads
                        // the same words.
                        episode[0] = parts[1] + " " + parts[2];
                        text = html.GetStringInBetween(ref episodeHtml, "Kwyn5e;", "jscontroller");
                        parts = text.Split(new char[] { ';' });
                        episode[1] = Strings.Trim(parts[0]);
                        // Finds the DoID by a pattern match of the guest name against the Episode
                        // column. A result of length 1 or less counts as no match.
                        object doID = mSQL.GetLikeValue("ByDate", "DoID", "Episode", episode[0]);
                        if (Strings.Len(doID) > 1)
                        {
                            object anchorLink = mSQL.GetValue("ByDate", "Anchor", "DoID", Conversions.ToString(doID));
                            if (Information.IsDBNull(anchorLink))
                                anchorLink = "";
                            // Only rows that already have an Anchor value are overwritten; rows
                            // with an empty Anchor keep it empty.
                            if (Strings.Len(Conversions.ToString(anchorLink)) > 2)
                            {
                                mSQL.UpdateValue("ByDate", "Anchor", episode[1], "DoID", Conversions.ToString(doID), "", "", "", "");
                                mSQL.UpdateValue("ByDate", "Google", googleLink, "DoID", Conversions.ToString(doID), "", "", "", "");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(":::::" + ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Console.BackgroundColor = ConsoleColor.DarkRed;
                Console.WriteLine(ex.ToString());
                Console.BackgroundColor = ConsoleColor.Black;
            }
        }

        /// <summary>
        /// Win32 call that moves and resizes a window in one step.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowPos", SetLastError = true)]
        private static extern bool SetWindowPos(
          IntPtr hWnd,
          IntPtr hWndInsertAfter,
          int X,
          int Y,
          int cx,
          int cy,
          uint uFlags);

        /// <summary>
        /// Win32 call that reads a system metric, such as the screen width (0) or height (1).
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        private static extern int GetSystemMetrics(int SmIndex);

        /// <summary>
        /// Reads the screen size, then moves the window to the fixed point (950, 10) at the size
        /// given in sz, without changing its z-order and making sure it is shown.
        /// </summary>
        public static void Center(IntPtr handle, Size sz)
        {
            // SWP_NOZORDER (4) and SWP_SHOWWINDOW (64) are combined into uFlags below.
            int noZOrder = 4;
            int showWindow = 64;
            int screenWidthIndex = 0;
            int screenHeightIndex = 1;
            int screenWidth = GetSystemMetrics(screenWidthIndex);
            int screenHeight = GetSystemMetrics(screenHeightIndex);
            double centerX = (screenWidth - sz.Width) / 2.0;
            double centerY = (screenHeight - sz.Height) / 2.0;
            // The window always goes to this fixed position, whatever the screen size.
            double x = 950;
            double y = 10;
            int hWndInsertAfter = 0;
            uint uFlags = checked((uint)(noZOrder | showWindow));
            SetWindowPos(handle, (IntPtr) hWndInsertAfter, checked((int)Math.Round(x)), checked((int)Math.Round(y)), sz.Width, sz.Height, uFlags);
        }
    }
}
