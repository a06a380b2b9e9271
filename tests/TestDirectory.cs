using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace MileTix.Tests
{
    /// <summary>
    /// The caches' roots are relative folders, and the working directory is process-wide, so the
    /// whole run works in one temporary directory, set before any test and removed at the end.
    /// </summary>
    static class TestDirectory
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "MileTix.Tests." + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Enter()
        {
            Directory.CreateDirectory(Root);
            Directory.SetCurrentDirectory(Root);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Root, true);
        }

        /// <summary>
        /// Writes text to a path under the working directory, creating its folders.
        /// </summary>
        public static string Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, text);
            return path;
        }
    }

    /// <summary>
    /// The made-up player page that the example ships (example/doejo01.shtml).
    /// </summary>
    static class Pages
    {
        public const string PlayerUrl = "http://www.baseball-reference.com/players/d/doejo01.shtml";

        public static string PlayerHtml
        {
            get { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "doejo01.shtml")); }
        }

        /// <summary>
        /// Parses the page, or a variant of it, and gives the player its QuaviTorId.
        /// </summary>
        public static Player Player(string html = null)
        {
            var player = MileTix.Player.FromBaseballReferenceHtml(PlayerUrl, html ?? PlayerHtml);
            player.QuaviTorId = QuaviTor.GenerateQuaviTorId(player);
            return player;
        }
    }
}
