// The SDK's example: the host's part only. It initialises the SDK, syncs the game data from
// the deployment server (the stand-in, reached through UNITY_STANDIN_SERVER), prints the
// properties named on the command line, sends one analytics event and waits until it is
// uploaded, stepping the engine stand-in's frames all the while.
//
//   dotnet run --project 002_WeldaTix/example -- API_KEY DEPLOYMENT ENTITY [flag:NAME|number:NAME|string:NAME ...]
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using WeldaTix;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("usage: API_KEY DEPLOYMENT ENTITY [flag:NAME|number:NAME|string:NAME ...]");
            return 2;
        }

        Api.Initialise(args[0], "", new Api.Configuration { deploymentName = args[1] });
        Api.CallbackEvent? status = null;
        Api.SyncGameData(s => status = s);
        if (!Engine.RunUntil(() => status != null, 30f))
        {
            Console.WriteLine("sync: no answer from the deployment server");
            return 1;
        }
        Console.WriteLine("sync: " + status);

        MetagameEntity entity = Api.GetEntity(args[2]);
        foreach (string property in args.Skip(3))
        {
            string[] parts = property.Split(':');
            string value = parts[0] == "flag" ? ((bool)entity.GetFlag(parts[1])).ToString()
                : parts[0] == "number" ? ((double)entity.GetNumber(parts[1])).ToString()
                : (string)entity.GetString(parts[1]);
            Console.WriteLine(args[2] + "." + parts[1] + " = " + value);
        }

        Api.SendAnalyticsEvent("Example_Run");
        string cache = Application.persistentDataPath + "/gwcache/";
        bool uploaded = Engine.RunUntil(() => Directory.GetFiles(cache + "analytics_tmp/").Length == 0
            && Directory.GetFiles(cache + "analytics/").Length == 0, 30f);
        Console.WriteLine(uploaded ? "analytics: uploaded" : "analytics: not uploaded, kept for a later run");
        return uploaded ? 0 : 1;
    }
}
