// Stand-in for the product's model server: serves the models of a folder over HTTP on 127.0.0.1.
// GET models lists them (JSON), GET models/ID sends a model's file, GET models/ID/items/NAME sends
// the data of one of its items (JSON), GET models/ID/experiences/NAME the file of one of its
// experiences (the file "MODEL.NAME.xml" beside the model's, such as a layout), and POST
// models/ID/experiences/NAME saves a layout as a new experience of the model, kept while the server
// runs. POST models/ID/comments keeps a comment on the model (JSON: the comment, and its media
// file in base 64) with a new id and date, GET models/ID/comments?component=PATH lists the comments
// on that component and under it, GET models/ID/comments/COMMENTID sends a comment's media file.
// GET sessions lists the sessions saved, and POST sessions saves one (JSON: its name, model and
// experience), kept while the server runs. A model is a text file: "id", "name" and "experience TYPE
// NAME" lines head it; "part PATH" and "mesh NAME X Y Z SX SY SZ" lines are its parts and their
// boxes, and "data KEY VALUE" lines hold the data of the part or mesh above them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Stubs
{
    /// <summary>
    /// Serves the models of a folder to the program's web client.
    /// </summary>
    public sealed class ModelServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private readonly List<JsonNode> _sessions = new List<JsonNode>();
        private readonly List<(Guid Model, JsonObject Comment, byte[] Media)> _comments = new List<(Guid, JsonObject, byte[])>();
        private readonly System.Collections.Concurrent.ConcurrentDictionary<(Guid, string), string> _savedLayouts = new System.Collections.Concurrent.ConcurrentDictionary<(Guid, string), string>();

        public ModelServer(string folder)
        {
            _folder = folder;
            Url = "http://127.0.0.1:" + FreePort() + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public string Url { get; }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                Model model = path.Length > 1 ? Models().FirstOrDefault(m => m.Id.ToString() == path[1]) : null;
                if (path.Length == 1 && path[0] == "sessions")
                {
                    lock (_sessions)
                    {
                        if (context.Request.HttpMethod == "POST")
                        {
                            JsonNode session = JsonNode.Parse(context.Request.InputStream);
                            _sessions.RemoveAll(saved => (string)saved["name"] == (string)session["name"]);
                            _sessions.Add(session);
                        }
                        Send(context, 200, new JsonArray(_sessions.Select(saved => saved.DeepClone()).ToArray()).ToJsonString());
                    }
                }
                else if (path.Length == 1 && path[0] == "models")
                {
                    Send(context, 200, JsonSerializer.Serialize(Models().Select(m => m.Listing(_savedLayouts.Keys.Where(key => key.Item1 == m.Id).Select(key => key.Item2)))));
                }
                else if (model != null && path.Length == 4 && path[2] == "experiences" && context.Request.HttpMethod == "POST")
                {
                    using (StreamReader body = new StreamReader(context.Request.InputStream))
                    {
                        _savedLayouts[(model.Id, path[3])] = body.ReadToEnd();
                    }
                    Send(context, 200, "Saved");
                }
                else if (model != null && path.Length == 4 && path[2] == "experiences" && _savedLayouts.TryGetValue((model.Id, path[3]), out string saved))
                {
                    Send(context, 200, saved);
                }
                else if (model != null && path.Length == 3 && path[2] == "comments" && context.Request.HttpMethod == "POST")
                {
                    Send(context, 200, KeepComment(model.Id, context.Request.InputStream));
                }
                else if (model != null && path.Length == 3 && path[2] == "comments")
                {
                    string component = context.Request.QueryString["component"] ?? "";
                    lock (_comments)
                    {
                        Send(context, 200, new JsonArray(_comments.Where(kept => kept.Model == model.Id && IsOn((string)kept.Comment["ComponentInstanceId"], component)).Select(kept => kept.Comment.DeepClone()).ToArray()).ToJsonString());
                    }
                }
                else if (model != null && path.Length == 4 && path[2] == "comments" && Media(path[3]) != null)
                {
                    Send(context, 200, Media(path[3]));
                }
                else if (model != null && path.Length == 2)
                {
                    Send(context, 200, File.ReadAllText(model.Path));
                }
                else if (model != null && path.Length == 4 && path[2] == "items" && model.Items.TryGetValue(path[3], out Dictionary<string, string> data))
                {
                    Send(context, 200, JsonSerializer.Serialize(data));
                }
                else if (model != null && path.Length == 4 && path[2] == "experiences" && File.Exists(model.ExperienceFile(path[3])))
                {
                    Send(context, 200, File.ReadAllText(model.ExperienceFile(path[3])));
                }
                else
                {
                    Send(context, 404, "Not found");
                }
            }
        }

        /// <summary>
        /// Keeps the comment of a request with a new id and the time it came, and answers it.
        /// </summary>
        private string KeepComment(Guid model, Stream request)
        {
            JsonNode body = JsonNode.Parse(request);
            JsonObject comment = body["Comment"].AsObject();
            comment["Id"] = Guid.NewGuid().ToString();
            comment["CreatedDate"] = DateTime.Now;
            JsonNode media = body["Media"];
            lock (_comments)
            {
                _comments.Add((model, (JsonObject)comment.DeepClone(), media == null ? null : Convert.FromBase64String((string)media)));
            }
            return comment.ToJsonString();
        }

        private static bool IsOn(string commented, string component) => commented == component || commented.StartsWith(component + "/");

        private byte[] Media(string comment)
        {
            lock (_comments)
            {
                return _comments.Where(kept => (string)kept.Comment["Id"] == comment).Select(kept => kept.Media).FirstOrDefault();
            }
        }

        private static void Send(HttpListenerContext context, int status, string body) => Send(context, status, Encoding.UTF8.GetBytes(body));

        private static void Send(HttpListenerContext context, int status, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private IEnumerable<Model> Models() => Directory.GetFiles(_folder, "*.model").OrderBy(file => file).Select(file => new Model(file));

        /// <summary>
        /// A model file as the server reads it: its heading, its size and its items' data.
        /// </summary>
        private sealed class Model
        {
            private readonly List<object> _experiences = new List<object>();
            private readonly float[] _min = { float.MaxValue, float.MaxValue, float.MaxValue };
            private readonly float[] _max = { float.MinValue, float.MinValue, float.MinValue };

            public Model(string path)
            {
                Path = path;
                string item = null;
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    switch (words.Length > 1 ? words[0] : "")
                    {
                        case "id":
                            Id = Guid.Parse(words[1]);
                            break;
                        case "name":
                            Name = line.Substring(5).Trim();
                            break;
                        case "experience":
                            _experiences.Add(new { Id = ExperienceId(Id, words[2]), ExperienceType = words[1], Name = words[2], File = words[2] });
                            break;
                        case "part":
                            item = words[1].Split('/').Last();
                            break;
                        case "mesh":
                            item = "MESH_" + words[1];
                            Grow(line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(2).Select(word => float.Parse(word, CultureInfo.InvariantCulture)).ToArray());
                            break;
                        case "data":
                            if (!Items.ContainsKey(item))
                            {
                                Items[item] = new Dictionary<string, string>();
                            }
                            Items[item][words[1]] = words[2];
                            break;
                    }
                }
            }

            public string Path { get; }
            public Guid Id { get; }

            public string ExperienceFile(string name) => System.IO.Path.ChangeExtension(Path, null) + "." + name + ".xml";

            public string Name { get; }
            public Dictionary<string, Dictionary<string, string>> Items { get; } = new Dictionary<string, Dictionary<string, string>>();

            public object Listing(IEnumerable<string> savedLayouts)
            {
                float diameter = 0f;
                for (int axis = 0; axis < 3 && _max[0] >= _min[0]; axis++)
                {
                    diameter += (_max[axis] - _min[axis]) * (_max[axis] - _min[axis]);
                }
                return new { Id, Name, Diameter = (float)Math.Sqrt(diameter), Experiences = _experiences.Concat(savedLayouts.Select(name => new { Id = ExperienceId(Id, name), ExperienceType = "Layout", Name = name, File = name })) };
            }

            /// <summary>
            /// An experience's id, the same each time for a model's experience of that name.
            /// </summary>
            private static Guid ExperienceId(Guid model, string name) => new Guid(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(model + "/" + name)));

            private void Grow(float[] box)
            {
                for (int axis = 0; axis < 3; axis++)
                {
                    _min[axis] = Math.Min(_min[axis], box[axis] - box[axis + 3] / 2f);
                    _max[axis] = Math.Max(_max[axis], box[axis] + box[axis + 3] / 2f);
                }
            }
        }
    }
}
