// Stand-in for the highscore library's HighscoreComponent: keeps the best times for each course
// and saves them. The Xbox version saved to the player's storage device; this one keeps a plain
// text file, highscores.txt in a Run folder under the local application data folder
// ($XDG_DATA_HOME or ~/.local/share on Linux).

#region Using Statements
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Run
{
    /// <summary>
    /// Handles a change to the highscore tables. highestScore is the best entry of the course
    /// that changed, or null after the tables were loaded.
    /// </summary>
    public delegate void HighscoresChangedEventHandler(HighscoreComponent sender, Highscore highestScore);

    /// <summary>
    /// Keeps up to ten best (lowest) times per course. Starts disabled; while enabled, Update
    /// opens the save file and, if asked to, loads the tables from it. New scores are saved at
    /// once whenever the file is open.
    /// </summary>
    public class HighscoreComponent : GameComponent
    {
        /// <summary>
        /// How many times each course keeps.
        /// </summary>
        internal const int MaxEntriesPerCourse = 10;

        const string SaveFolderName = "Run";
        const string SaveFileName = "highscores.txt";

        static HighscoreComponent global;

        /// <summary>
        /// What is open to save to: the save file's path, or null when nothing is open. Update
        /// opens it while the component is enabled; the game sets it to null to drop the
        /// player's data.
        /// </summary>
        public object storage_;

        /// <summary>
        /// When true, the next enabled Update reads the tables back from the save file.
        /// </summary>
        public bool userWantsToLoad_ = true;

        /// <summary>
        /// True until the tables have been loaded once.
        /// </summary>
        public bool firstRun = true;

        /// <summary>
        /// Best times by course number, best first.
        /// </summary>
        readonly Dictionary<int, List<Highscore>> tables = new Dictionary<int, List<Highscore>>();

        /// <summary>
        /// Raised when a table changes: a new score made it in, or the tables were loaded.
        /// </summary>
        public event HighscoresChangedEventHandler HighscoresChanged;

        /// <summary>
        /// Creates the component, disabled, and makes it the Global one. The caller still adds it
        /// to Game.Components.
        /// </summary>
        public HighscoreComponent(Game game)
            : base(game)
        {
            Enabled = false;
            global = this;
        }

        /// <summary>
        /// The component created last.
        /// </summary>
        public static HighscoreComponent Global
        {
            get { return global; }
        }

        /// <summary>
        /// Returns the first component the filter accepts, or null when none does.
        /// </summary>
        public static IGameComponent Find(GameComponentCollection components, Predicate<IGameComponent> filter)
        {
            foreach (IGameComponent component in components)
            {
                if (filter(component))
                    return component;
            }
            return null;
        }

        /// <summary>
        /// While enabled: opens the save file if nothing is open, then, if userWantsToLoad_ is
        /// set, replaces the tables with the file's (empty when there is no file yet), clears
        /// userWantsToLoad_ and firstRun, and raises HighscoresChanged.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                if (storage_ == null)
                {
                    storage_ = OpenSaveFile();
                }

                if (userWantsToLoad_)
                {
                    Load(storage_ as string);
                    userWantsToLoad_ = false;
                    firstRun = false;
                    OnHighscoresChanged(null);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Records a time for a course under the player's gamertag. A time that makes the table's
        /// top ten is put in place after any equal times, the table is saved if the file is open,
        /// and HighscoresChanged is raised. A time too slow for the table changes nothing. The
        /// message is accepted for the callers' sake and not kept.
        /// </summary>
        public void SetNewScore(PlayerIndex player, double score, int course, string message)
        {
            List<Highscore> table = TableOf(course);
            if (!Insert(table, new Highscore(Gamer.SignedInGamers[player].Gamertag, score)))
                return;

            if (storage_ != null)
            {
                Save(storage_ as string);
            }
            OnHighscoresChanged(table[0]);
        }

        /// <summary>
        /// Fills the array with the course's best times, best first, and returns how many were
        /// put in (at most array.Length). Slots past those are set to null.
        /// </summary>
        public int GetHighscores(Highscore[] array, int course)
        {
            List<Highscore> table;
            int count = 0;
            if (tables.TryGetValue(course, out table))
            {
                count = Math.Min(array.Length, table.Count);
                table.CopyTo(0, array, 0, count);
            }

            for (int i = count; i < array.Length; i++)
            {
                array[i] = null;
            }
            return count;
        }

        /// <summary>
        /// Raises HighscoresChanged.
        /// </summary>
        void OnHighscoresChanged(Highscore highestScore)
        {
            HighscoresChangedEventHandler handler = HighscoresChanged;
            if (handler != null)
            {
                handler(this, highestScore);
            }
        }

        #region Tables

        List<Highscore> TableOf(int course)
        {
            List<Highscore> table;
            if (!tables.TryGetValue(course, out table))
            {
                table = new List<Highscore>();
                tables.Add(course, table);
            }
            return table;
        }

        /// <summary>
        /// Puts the entry after every entry at least as good, then trims the table to its cap.
        /// Returns false when the entry fell off the end.
        /// </summary>
        static bool Insert(List<Highscore> table, Highscore entry)
        {
            int index = 0;
            while (index < table.Count && table[index].Score <= entry.Score)
            {
                index++;
            }
            if (index >= MaxEntriesPerCourse)
                return false;

            table.Insert(index, entry);
            if (table.Count > MaxEntriesPerCourse)
            {
                table.RemoveRange(MaxEntriesPerCourse, table.Count - MaxEntriesPerCourse);
            }
            return true;
        }

        #endregion

        #region Save File

        // The file holds one line per entry: course, time and gamertag, separated by tabs,
        // numbers in the invariant culture. Tables are written best first.

        /// <summary>
        /// Makes sure the save folder exists and returns the save file's path.
        /// </summary>
        static string OpenSaveFile()
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            string folder = Path.Combine(root, SaveFolderName);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, SaveFileName);
        }

        /// <summary>
        /// Replaces the tables with those in the file. A missing file gives empty tables.
        /// </summary>
        void Load(string path)
        {
            tables.Clear();
            if (!File.Exists(path))
                return;

            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t', 3);
                int course = int.Parse(parts[0], CultureInfo.InvariantCulture);
                double score = double.Parse(parts[1], CultureInfo.InvariantCulture);
                Insert(TableOf(course), new Highscore(parts[2], score));
            }
        }

        /// <summary>
        /// Writes every table to the file.
        /// </summary>
        void Save(string path)
        {
            List<int> courses = new List<int>(tables.Keys);
            courses.Sort();

            StringBuilder text = new StringBuilder();
            foreach (int course in courses)
            {
                foreach (Highscore entry in tables[course])
                {
                    text.Append(course.ToString(CultureInfo.InvariantCulture));
                    text.Append('\t');
                    text.Append(entry.Score.ToString("R", CultureInfo.InvariantCulture));
                    text.Append('\t');
                    text.Append(entry.Gamer);
                    text.Append('\n');
                }
            }

            File.WriteAllText(path, text.ToString());
        }

        #endregion
    }
}
