/*
 * Batches reads the analytics batch files the SDK writes under its cache, and gives every test a
 * clean start and a way to wait for a given event. SdkTests exercise the SDK's public Api on local
 * files: initialising, loading a metagame database, choosing its version and sending analytics
 * events. Every SDK test here starts with Batches.Fresh before Api.Initialise.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityStandIn;
using WeldaTix;
using WeldaTix.Internal;
using Xunit;

namespace Tests
{
    /// <summary>Reads the SDK's analytics batch files: records of a 0xCAFEBABE mark and a JSON string.</summary>
    public static class Batches
    {
        public static List<JObject> Read(string folder)
        {
            var events = new List<JObject>();
            string path = AssetManager.CachePath + folder;
            // An empty list when the folder does not exist yet, as before the first batch is
            // written.
            if (!Directory.Exists(path)) return events;
            // Files come in the order Directory.GetFiles returns, which is not sorted, so callers
            // search the list instead of indexing it.
            foreach (string file in Directory.GetFiles(path))
            {
                using (var reader = new BinaryReader(File.OpenRead(file)))
                {
                    // Reads records back to back until end of file: a 4-byte mark, then a string
                    // with BinaryReader's length prefix.
                    while (reader.BaseStream.Position < reader.BaseStream.Length)
                    {
                        // A record out of step with that layout fails here rather than being
                        // parsed as JSON.
                        Assert.Equal(0xCAFEBABE, reader.ReadUInt32());
                        events.Add(JObject.Parse(reader.ReadString()));
                    }
                }
            }
            return events;
        }

        /// <summary>Steps frames until a sealed batch holds an event of this type.</summary>
        public static JObject WaitFor(string type)
        {
            JObject found = null;
            // Every frame rereads all batch files and keeps the first matching event in found;
            // RunUntil returns false after 15, which fails the assert.
            Assert.True(Engine.RunUntil(() => (found = Read("analytics/").FirstOrDefault(e => (string)e["event"]["type"] == type)) != null, 15f));
            return found;
        }

        public static void Fresh()
        {
            Engine.Reset();
            // ClearCache removes the folders Read looks in, so Read and WaitFor never see a batch
            // from an earlier test.
            AssetManager.ClearCache();
        }
    }

    [Collection("engine")]
    public class SdkTests
    {
        /// <summary>
        /// Initialises, calls LoadGameData, and runs frames until the callback sets status; status
        /// stays null if RunUntil gives up first.
        /// </summary>
        private static Api.CallbackEvent? Load(string path, Api.Configuration config = null)
        {
            Batches.Fresh();
            Api.Initialise("sdk-test-key", "secret", config);
            Api.CallbackEvent? status = null;
            Api.LoadGameData(s => status = s, path);
            Engine.RunUntil(() => status != null);
            return status;
        }

        [Fact]
        public void InitialiseMakesTheCacheAndRecordsTheSdkInit()
        {
            Batches.Fresh();
            // A history file left empty, as by a crash while it was saved, starts a new history.
            Directory.CreateDirectory(AssetManager.CachePath);
            File.WriteAllText(AssetManager.CachePath + "analytics_persistent.json", "");
            Api.Initialise("sdk-test-key", "secret");

            // The three cache folders already exist when Initialise returns.
            foreach (string folder in new[] { "files/", "analytics/", "analytics_tmp/" })
                Assert.True(Directory.Exists(AssetManager.CachePath + folder));
            JObject init = Batches.WaitFor("gw_sdkInit");
            // The session start follows the init event.
            Batches.WaitFor("gw_sessionStart");
            Assert.Equal("sdk-test-key", (string)init["id"]["api"]);
            Assert.Equal("linux", (string)init["device"]["platform"]);
        }

        [Fact]
        public void LoadGameDataReadsEveryKindOfProperty()
        {
            Assert.Equal(Api.CallbackEvent.DB_READY, Load("TestData/metagame.json"));

            MetagameEntity hero = Api.GetEntity("hero");
            Assert.True(hero.GetFlag("enabled"));
            Assert.Equal(3, (int)hero.GetNumber("lives"));
            Assert.Equal("Hero", (string)hero.GetString("title"));
            MetagameList levels = hero.GetList("levels");
            Assert.Equal(2, levels.Length);
            // List items come back in a base type and are cast to MetagameNumber before int.
            Assert.Equal(20, (int)(MetagameNumber)levels[1]);
            Assert.Equal("sword", hero.GetEntity("weapon").Key);
            // GetNumber with two keys follows the weapon entity to its damage.
            Assert.Equal(7, (int)hero.GetNumber("weapon", "damage"));
            // An unknown key gives an entity with an empty Key whose numbers read as 0, not null.
            Assert.Equal("", Api.GetEntity("dragon").Key);
            Assert.Equal(0, (int)Api.GetEntity("dragon").GetNumber("lives"));

            // Numbers are read the same under a locale with a decimal comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the comma is the decimal separator, so parsing "2.5" with the current
            // culture would not give 2.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal((2.5, 2.5f), ((double)hero.GetNumber("speed"), (float)hero.GetNumber("speed")));
            }
            finally
            {
                // Restored in finally so later tests do not run under de-DE even if the assert
                // fails.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TheConfiguredSelectorPicksTheVersion()
        {
            // The delegate gets the available versions and returns the one named Second; Single
            // throws if no version or several match.
            var config = new Api.Configuration { metagameVersionSelectDelegate = versions => versions.Single(v => v.name == "Second") };
            Assert.Equal(Api.CallbackEvent.DB_READY, Load("TestData/metagame.json", config));
            // Lives of 5 instead of the default version's 3 shows the second version was loaded.
            Assert.Equal(5, (int)Api.GetEntity("hero").GetNumber("lives"));
        }

        [Fact]
        public void AMissingDatabaseFailsToLoad()
        {
            Assert.Equal(Api.CallbackEvent.DB_LOAD_FAILED, Load("TestData/absent.json"));
            // After a failed load a lookup gives the empty entity.
            Assert.Equal("", Api.GetEntity("hero").Key);
        }

        [Fact]
        public void SendAnalyticsEventWritesTypeAndCustomRecords()
        {
            Batches.Fresh();
            Api.Initialise("sdk-test-key", "secret");
            Api.SendAnalyticsEvent("Level_Won", new Dictionary<string, object> { { "Score", 120 } });

            JObject evt = Batches.WaitFor("Level_Won");
            // The custom dictionary lands under event.custom with its values unchanged.
            Assert.Equal(120, (int)evt["event"]["custom"]["Score"]);
            Assert.Equal("gd", (string)evt["user"]["flag"]);
        }
    }
}
