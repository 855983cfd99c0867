/*
 * Runs the MeltaRix jobs against the ByDate rows and the stub driver's pages, then reads the
 * outcome back through Module1.mSQL. The constructor calls ByDate.Load before every test, because
 * xUnit builds a new instance of the class for each one. Value, Set and Episode each work on one
 * ByDate row picked by DoID. A browser opened with Module1.SetDriver is quit in a finally block,
 * so a failing job leaves no driver process behind.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MeltaRix;
using OpenQA.Selenium;
using Xunit;

// Each job as the program runs it, with MicrosoftWebDriver.exe and its pages from stubs/ standing in for Edge and the sites.
public class JobTests
{
    public JobTests()
    {
        ByDate.Load();
    }

    private static object Value(string doID, string column)
    {
        return Module1.mSQL.GetValue("ByDate", column, "DoID", doID);
    }

    private static void Set(string doID, string column, string value)
    {
        // Only the DoID pair is filled in, so the write lands on that row whatever its other
        // columns hold.
        Module1.mSQL.UpdateValue("ByDate", column, value, "DoID", doID, "", "", "", "");
    }

    private static DataTable Episode(string doID)
    {
        // No sort column and one DoID filter give a table of that episode alone, the shape in
        // which the jobs take it.
        return Module1.mSQL.GetDataTable("ByDate", "", "ASC", "DoID", doID, "", "", "", "", "", "");
    }

    [Fact]
    public void LookForYVideoStoresTheFirstHitAsAYoutuBeLink()
    {
        Module1.LookForYVideo(Module1.mSQL.GetDataTable("ByDate", "Date", "DESC", "", "", "", "", "", "", "", ""));
        Assert.Equal("https://youtu.be/lovelace42", Value("e2a1b3c", "YouTube"));
        // An episode of late last year is past too, though its day of the year is later than today's.
        Set("e2a1b3c", "YouTube", "https://www.google.com/search?q=Sample+Podcast+Jane+Host+Ada+Lovelace+YouTube");
        // If today is day 70 of the year, this date is day 71 of last year: later in the year, yet
        // still past, and the job must still search it.
        Set("e2a1b3c", "Date", DateTime.Today.AddYears(-1).AddDays(1).ToString("yyyy-MM-dd"));
        Module1.LookForYVideo(Episode("e2a1b3c"));
        Assert.Equal("https://youtu.be/lovelace42", Value("e2a1b3c", "YouTube"));
    }

    [Fact]
    public void LookForYVideoKeepsTheSearchWhereItFindsNoHitAndClosesItsBrowser()
    {
        // The search page doesn't name the guest: no hit, so the search stays.
        string search = "https://www.google.com/search?q=Sample+Podcast+Jane+Host+Alan+Turing+YouTube";
        Set("e5d4c3b", "YouTube", search);
        Module1.LookForYVideo(Episode("e5d4c3b"));
        Assert.Equal(search, Value("e5d4c3b", "YouTube"));
        // A search of fewer than three words fails; its browser is closed all the same.
        Func<int> drivers = () => Process.GetProcessesByName("mono-sgen").Count(process => File.ReadAllText("/proc/" + process.Id + "/cmdline").Contains("MicrosoftWebDriver"));
        int before = drivers();
        Set("e5d4c3b", "YouTube", "https://www.google.com/search?q=Turing");
        Module1.LookForYVideo(Episode("e5d4c3b"));
        Assert.Equal(before, drivers());
    }

    [Fact]
    public void UpDateDownloadStoresTheFeedsAudioAndGoogleLinks()
    {
        IWebDriver driver = Module1.SetDriver();
        try { Module1.UpDateDownload(ref driver); } finally { driver.Quit(); }
        Assert.Equal("https://anchor.fm/s/sample/podcast/play/e5d4c3b/turing.mp3", Value("e5d4c3b", "Anchor"));
        Assert.Equal("https://podcasts.google.com/feed/FEED_ID_PLACEHOLDER/episode/turing", Value("e5d4c3b", "Google"));
    }

    [Fact]
    public void UpdateStoresThePlaysAndScoreAndLeavesARecentOneAlone()
    {
        // Updated 290 minutes ago counts as recent: e5d4c3b keeps its R of 500, while e2a1b3c is
        // refreshed.
        Set("e5d4c3b", "Updated", DateTime.Now.AddMinutes(-290).ToString());
        IWebDriver driver = Module1.SetDriver();
        try { Assert.False(Module1.Update(ref driver, 0)); } finally { driver.Quit(); }
        Assert.Equal(new object[] { 1234, 1, 7759 }, new[] { "R", "Days", "Score" }.Select(column => Value("e2a1b3c", column)));
        Assert.InRange(DateTime.Parse((string)Value("e2a1b3c", "Updated")), DateTime.Now.AddMinutes(-1), DateTime.Now);
        Assert.Equal(500, Value("e5d4c3b", "R"));
    }

    [Fact]
    public void GetNewEpisodesInsertsOnlyTheNewPublishedEpisode()
    {
        IWebDriver driver = Module1.SetDriver();
        try { Module1.GetNewEpisodes(ref driver, true); } finally { driver.Quit(); }
        DataTable byDate = Module1.mSQL.GetDataTable("ByDate", "Date", "DESC", "", "", "", "", "", "", "", "");
        Assert.Equal(new object[] { "e9f8e7d", "e2a1b3c", "e5d4c3b" }, byDate.Rows.Cast<DataRow>().Select(row => row["DoID"]));
        // Index 11, the Updated time, is checked on its own below. Both searches come from the
        // title with Dr. dropped and the name cut at its comma, which the AudioBurst query keeps.
        Assert.Equal(new object[] { "e9f8e7d", "Dr. Grace Hopper, Ships and Compilers", "Life", 2, DateTime.Today, 2, 250,
            "Grace Hopper on how neuro circuits and compilers both translate languages.", "http://search.audioburst.com/search?q=Grace+Hopper,",
            "https://www.google.com/search?q=Sample+Podcast+Jane+Host+Grace+Hopper+YouTube", "https://open.spotify.com/episode/7hopperShips",
            "https://anchor.fm/samplepodcast/episodes/Dr--Grace-Hopper--Ships-and-Compilers-e9f8e7d", "https://podcasts.google.com/feed/FEED_ID_PLACEHOLDER/episode/hopper" },
            byDate.Rows[0].ItemArray.Where((value, index) => index != 11));
        // The new row's Updated is about eight hours before now, with two minutes of slack for the
        // run.
        Assert.InRange(DateTime.Parse((string)byDate.Rows[0]["Updated"]), DateTime.Now.AddHours(-8).AddMinutes(-2), DateTime.Now.AddHours(-8));
    }

    [Fact]
    public void GetAudioBurstSignsInAndReturnsThePageBody()
    {
        IWebDriver driver = Module1.SetDriver();
        string body;
        try { body = Module1.GetAudioBurst(ref driver); } finally { driver.Quit(); }
        Assert.StartsWith("<body>", body);
        // The email typed at sign-in shows up as a value attribute, because the stub driver stores
        // typed text there.
        Assert.Contains("<input id=\"emailInput\" type=\"email\" value=\"host@mail.example\">", body);
        Assert.Contains("Highlights", body);
    }
}
