/*
 * Decodes one packet from the command line and prints the decoded object as indented JSON. The
 * first argument picks which library parser runs, and the second gives the packet as hex digits.
 * For kinds whose report carries a packed tag or sensor string, the report is paired with that
 * string expanded by the same namespace's converter class. An unknown kind or a missing argument
 * prints the usage line and exits with code 2.
 */
using System;
using Newtonsoft.Json;

// dotnet run --project example -- KIND HEX
// Decodes the packet given as hex digits with the library that KIND names and prints the result.
const string Kinds = "RD06_WiFi, RD07, AVL11, AVL19, LoRa, LoRa_WiFi, RD05, TT11, TT11_3G, TT11B, WF501, TT18D, WF501.CMD, TT18D.CMD";

if (args.Length < 2)
    return Usage();

// Convert.FromHexString throws a FormatException for an odd digit count or a non-hex character, so
// such input ends the program with an exception rather than the usage line.
byte[] data = Convert.FromHexString(args[1]);
object result;
// Kinds match exactly and case-sensitively, so "rd07" falls to the default branch.
switch (args[0])
{
    case "RD06_WiFi":
        // The converter runs only when Analysis returns a report; a null report is printed as null
        // with no list.
        result = WithList(new BELROVEL.RD06_WiFi.Protocols.Generic().Analysis(data), r => new BELROVEL.RD06_WiFi.Protocols.TAG().ConvertTag06(r.TagList));
        break;
    case "RD07": result = new BELROVEL.RD07.Protocols.Generic().Analysis(data); break;
    case "AVL11":
        result = WithList(new BELROVEL.AVL11.Protocols.Generic().Analysis(data), r => new BELROVEL.AVL11.Protocols.TAG().ConvertTag04(r.TagIDList));
        break;
    case "AVL19":
        result = WithList(new BELROVEL.AVL19.Protocols.Generic().Analysis(data), r => new BELROVEL.AVL19.Protocols.TAG().ConvertTag06(r.Tag06List));
        break;
    case "LoRa":
        result = WithList(new BELROVEL.LoRa.Protocols.Generic().Analysis(data), r => new BELROVEL.LoRa.Protocols.TAG().ConvertTag06(r.TagList));
        break;
    case "LoRa_WiFi":
        result = WithList(new BELROVEL.LoRa_WiFi.Protocols.Generic().Analysis(data), r => new BELROVEL.LoRa_WiFi.Protocols.Sensor().ConvertSensor(r.SensorIDList));
        break;
    case "RD05": result = new BELROVEL.RD05.Protocols.Generic().Analysis(data); break;
    case "TT11": result = new BELROVEL.TT11.Protocols.Generic().Analysis(data); break;
    case "TT11_3G": result = new BELROVEL.TT11_3G.Protocols.Generic().Analysis(data); break;
    case "TT11B": result = new BELROVEL.TT11B.Protocols.Generic().Analysis(data); break;
    case "WF501": result = new BELROVEL.WF501.Protocols.Generic().Analysis(data); break;
    case "TT18D": result = new BELROVEL.TT18D.Protocols.Generic().Analysis(data); break;
    case "WF501.CMD": result = new BELROVEL.WF501.Protocols.CMD().Analysis(data); break;
    case "TT18D.CMD": result = new BELROVEL.TT18D.Protocols.CMD().Analysis(data); break;
    default: return Usage();
}

Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
return 0;

static int Usage()
{
    Console.WriteLine($"usage: dotnet run --project example -- KIND HEX   (KIND: {Kinds})");
    return 2;
}

// The report with the list that the library's own class converts from it; null stays null.
static object WithList<T>(T report, Func<T, object> convert) where T : class
    => report == null ? null : new { Report = report, List = convert(report) };
