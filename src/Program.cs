/*
 * Reads a list of TypeScript sources from tsc.txt and joins them into one text. It strips export
 * keywords and import lines from that text, writes it to build/all.ts and compiles it with tsc
 * through cmd.exe into build/all.js. Each list entry is either a file path, which adds that file,
 * or a folder path ending in '*', which adds every file directly inside that folder. The build
 * folder is emptied before all.ts is written, and all.ts is deleted after the compiler exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Tsc1
{
    class Program
    {
        static void Main(string[] args)
        {
            string content = "";

            using (StreamReader sr = new StreamReader("./tsc.txt"))
            {
                content = sr.ReadToEnd();
            }

            var files = new List<string>();

            string line = "";

            for (int i = 0; i < content.Length; i++)
            {
                if (content[i] == '\n' || i == content.Length - 1)
                {
                    if (i == content.Length - 1)
                        if (content[i] != '\n' && content[i] != '\r')
                            line += content[i];

                    files.Add(line);
                    line = "";
                }
                else if (content[i] != '\n' && content[i] != '\r')
                    line += content[i];
            }


            var tsx = new StringBuilder();

            var commands = new List<string>();

            for (int i = 0; i < files.Count; i++)
            {
                var lastIndexOfPeriod = files[i].LastIndexOf('.');
                var lastIndexOfSlash = files[i].LastIndexOf('/');
                var name = "";

                // An entry counts as a single file only when a '.' follows the last '/', e.g.
                // "src/app.ts" gives name "app".
                if (lastIndexOfPeriod != -1 && lastIndexOfPeriod > lastIndexOfSlash)
                {
                    name = files[i].Substring(lastIndexOfSlash + 1, lastIndexOfPeriod - lastIndexOfSlash - 1);
                    StreamReader tscReader = new StreamReader(files[i]);
                    // Four line breaks separate each file's text from the next one in the combined
                    // source.
                    tsx.Append(tscReader.ReadToEnd() + "\n\n\n\n");
                    tscReader.Close();
                    commands.Add("tsc --outFile build/" + name + ".js " + files[i]);
                } else if(files[i].Length > 0 && files[i].Last() == '*')
                {
                    var folder = files[i].Substring(0, files[i].Length - 1);
                    string[] filesIn = Directory.GetFiles(folder);
                    string[] names = new string[filesIn.Length];

                    for(int j = 0; j < filesIn.Length; j++)
                    {
                        StreamReader tscReader = new StreamReader(filesIn[j]);
                        tsx.Append(tscReader.ReadToEnd() + "\n\n\n\n");
                        tscReader.Close();
                        names[j] = filesIn[j].Substring(filesIn[j].LastIndexOf('/') + 1, filesIn[j].Length - filesIn[j].LastIndexOf('/') - 1);
                        if (names[j].LastIndexOf('.') != -1) names[j] = names[j].Substring(0, names[j].LastIndexOf('.'));

                        commands.Add("tsc --outFile build/" + names[j] + ".js " + filesIn[j]);
                    }
                }

            }

            // Every file already in build is deleted so only this run's output remains; this
            // happens after all sources have been read.
            var di = new DirectoryInfo("./build");
            foreach (FileInfo file in di.GetFiles())
            {
                file.Delete();
            }

            // Each pass removes at most one "export default", one "export" and one import line,
            // repeating until no "export" word and no "import" word at a line's start is left; longer
            // names such as "exported" or "imported" stay.
            while (true)
            {
                var indexE = tsx.ToString().IndexOf("export default");

                if (indexE >= 0)
                                tsx.Remove(indexE, ("export default").Length);

                var exportMatch = Regex.Match(tsx.ToString(), @"(?<![\w$])export(?![\w$])");
                indexE = exportMatch.Success ? exportMatch.Index : -1;

                if (indexE >= 0)
                    tsx.Remove(indexE, ("export").Length);


                var importMatch = Regex.Match(tsx.ToString(), @"(?m)^import(?![\w$])");
                var indexI = importMatch.Success ? importMatch.Index : -1;
                // An import match removes the text from "import" up to, but not including, the
                // next '\n', which leaves an empty line in its place.
                if (indexI > 0)
                {
                    if (tsx[indexI - 1] == '\n')
                    {
                        int endIndex = tsx.ToString().IndexOf('\n', indexI);
                        tsx.Remove(indexI, endIndex - indexI);
                    }
                }
                else if(indexI == 0)
                {
                    int endIndex = tsx.ToString().IndexOf('\n', indexI);
                    tsx.Remove(indexI, endIndex - indexI);
                }

                // At this point indexE holds only the result of the plain "export" search, so the
                // loop ends once that search and the import search both fail.
                if (indexI == -1 && indexE == -1) break;
            }

            using (StreamWriter sw = new StreamWriter("./build/all.ts"))
            {
                sw.Write(tsx);
                sw.Close();
            }


            Process process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;
            process.Start();

            // cmd.exe reads these two lines from its input: the first runs tsc on the combined
            // file, and the second closes the shell so that WaitForExit can return.
            process.StandardInput.WriteLine("tsc --outFile build/all.js build/all.ts");
            process.StandardInput.WriteLine("exit");
            // Reading the output to its end keeps the compiler from blocking on a full pipe.
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            File.Delete("build/all.ts");
        }
    }
}
