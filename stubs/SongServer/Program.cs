// Stand-in for the community song server that SongRemote talks to (ServerHandler, UpdateHandler and
// the Community dialog). It serves a data folder: each sub-folder is a community, named by its ID,
// holding Songs/ and Media/; version.txt gives the newest program version and setup.exe, when
// present, its installer. Projection counts are kept in memory and printed a line each.
// Usage: dotnet run --project stubs/SongServer -- [data folder] [prefix]
using System.Net;
using System.Text;

string dataPath = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data"));
string prefix = args.Length > 1 ? args[1] : "http://localhost:8080/";
string basePath = new Uri(prefix.Replace("://+", "://localhost").Replace("://*", "://localhost")).AbsolutePath;
var projections = new Dictionary<string, int>();

var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Song server stand-in on {prefix}, serving {dataPath}");

while (true)
{
    HttpListenerContext context = listener.GetContext();
    HttpListenerRequest request = context.Request;
    string[] parts = Uri.UnescapeDataString(request.Url!.AbsolutePath.Substring(basePath.Length)).Split('/');
    string community = Path.Combine(dataPath, parts[0]);
    string? answer = null, file = null;

    if (parts is [""])
        answer = string.Join("\n", Directory.GetDirectories(dataPath).Select(Path.GetFileName));
    else if (parts is ["version"])
        file = Path.Combine(dataPath, "version.txt");
    else if (parts is ["setup.exe"])
        file = Path.Combine(dataPath, "setup.exe");
    else if (parts.Length > 1 && parts[0] != "" && Directory.Exists(community))
    {
        if (parts is [_, ""])
            answer = string.Join("\n", new[] { "Songs", "Media" }
                .Where(folder => Directory.Exists(Path.Combine(community, folder)))
                .SelectMany(folder => Directory.GetFiles(Path.Combine(community, folder)).Select(f => folder + "/" + Path.GetFileName(f))));
        else if (parts is [_, "projected", var song] && request.HttpMethod == "POST")
        {
            string key = parts[0] + "/" + song;
            projections[key] = projections.GetValueOrDefault(key) + 1;
            answer = projections[key].ToString();
            Console.WriteLine($"projected {key}: {answer}");
        }
        else if (parts is [_, "Songs" or "Media", var name])
            file = Path.Combine(community, parts[1], name);
    }

    byte[]? body = answer != null ? Encoding.UTF8.GetBytes(answer) : file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
    try
    {
        context.Response.StatusCode = body != null ? 200 : 404;
        context.Response.OutputStream.Write(body ?? Encoding.UTF8.GetBytes("Not found"));
        context.Response.Close();
    }
    catch (Exception e)
    {
        // HttpListener has answered this request itself (a POST without Content-Length, say).
        Console.WriteLine($"{request.Url}: {e.Message}");
    }
}
