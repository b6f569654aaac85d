/*
 * Tests the program's entry point end to end, along with the MyUri path type. Each bundle test
 * builds a throwaway project folder under the temp directory and makes it the process's current
 * directory. It then invokes the assembly's entry point with no arguments and restores the
 * previous directory in a finally block. Afterwards it inspects build/, and one test also runs
 * build/all.js with node. The MyUri tests check that equality and hashing go by segments and that
 * malformed paths throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Tsc1.Tests
{
    public class BundleTests
    {
        // Runs the real Main in a temporary project folder; stubs/ and node_modules/.bin must be on PATH.
        [Fact]
        public void BundlesListedFilesIntoRunnableAllJs()
        {
            var dir = Path.Combine(Path.GetTempPath(), "tsc1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "lib"));
            Directory.CreateDirectory(Path.Combine(dir, "build", "keep"));
            // old.js and the keep folder let the test check later that stale files in build are
            // removed while subfolders survive.
            File.WriteAllText(Path.Combine(dir, "build", "old.js"), "old");
            // The listing mixes a wildcard line, a blank line and CRLF endings, so all three must
            // be accepted.
            File.WriteAllText(Path.Combine(dir, "tsc.txt"), "lib/*\r\n\r\nmain.ts\r\n");
            File.WriteAllText(Path.Combine(dir, "lib", "math.ts"), "export function add(a: number, b: number): number { return a + b; }\n");
            File.WriteAllText(Path.Combine(dir, "lib", "greet.ts"), "export default function greet(name: string): string { return \"Hi \" + name; }\n");
            // The expected output traces as greet("x") giving "Hi x", add(2, 3) giving 5, and
            // imported becoming "exported!" after the += line.
            File.WriteAllText(Path.Combine(dir, "main.ts"), "// This is important.\nimport greet from \"./lib/greet\";\nimport { add } from \"./lib/math\";\nlet imported = \"exported\";\nimported += \"!\";\nconsole.log(greet(\"x\") + \" \" + add(2, 3) + \" \" + imported);\n");

            var previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                // The empty string array is wrapped in object[] so it is passed as the single args
                // parameter rather than spread as the argument list.
                typeof(MyUri).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }

            Assert.False(File.Exists(Path.Combine(dir, "build", "all.ts")));
            Assert.False(File.Exists(Path.Combine(dir, "build", "old.js")));
            Assert.True(Directory.Exists(Path.Combine(dir, "build", "keep")));

            // Output is read to the end before WaitForExit, so a full stdout pipe cannot block
            // node.
            var node = Process.Start(new ProcessStartInfo("node", Path.Combine(dir, "build", "all.js")) { RedirectStandardOutput = true });
            var output = node.StandardOutput.ReadToEnd();
            node.WaitForExit();
            Assert.Equal("Hi x 5 exported!\n", output);
            Directory.Delete(dir, true);
        }

        // Many compiler errors fill the output pipe; the run must still end.
        [Fact]
        public void EndsWhenCompilerPrintsManyErrors()
        {
            var dir = Path.Combine(Path.GetTempPath(), "tsc1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "build"));
            File.WriteAllText(Path.Combine(dir, "tsc.txt"), "main.ts\n");
            var source = "";
            // Each of the 1000 lines assigns a string to a number, giving one type error per line.
            for (var i = 0; i < 1000; i++)
            {
                source += "let a" + i + ": number = \"x\";\n";
            }
            File.WriteAllText(Path.Combine(dir, "main.ts"), source);

            var previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                var run = Task.Run(() => typeof(MyUri).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
                // Wait returns false if the entry point has not finished within 60 seconds, so the
                // test fails instead of hanging.
                Assert.True(run.Wait(TimeSpan.FromSeconds(60)));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }

            // all.ts is expected to be gone even when compilation fails.
            Assert.False(File.Exists(Path.Combine(dir, "build", "all.ts")));
            Directory.Delete(dir, true);
        }
    }

    public class MyUriTests
    {
        [Fact]
        public void ComparesBySegments()
        {
            // A trailing slash leaves the segments unchanged, so these compare equal, and the
            // HashSet check below requires that they hash alike too.
            Assert.True(new MyUri("/a/b").Equals(new MyUri("/a/b/")));
            Assert.False(new MyUri("/a/b").Equals(new MyUri("/a/c")));
            Assert.False(new MyUri("/a/b").Equals(new MyUri("/a/b/c")));
            Assert.Contains(new MyUri("/a/b/"), new HashSet<MyUri> { new MyUri("/a/b") });
            Assert.Equal(new[] { "css", "site" }, new MyUri("/css/site").Segments);
        }

        [Theory]
        [InlineData("")]
        [InlineData("a/b")]
        [InlineData("/a//b")]
        [InlineData("/a b")]
        public void RejectsMalformedPaths(string raw)
        {
            // Segments is read inside the lambda, so a throw from either the constructor or the
            // segment access satisfies ThrowsAny.
            Assert.ThrowsAny<Exception>(() => new MyUri(raw).Segments);
        }
    }
}
