/*
 * Wraps a slash-rooted path string and splits it on demand into its non-empty segments, rejecting
 * empty input, a missing leading '/', doubled slashes and spaces. Equality and hashing both use
 * that split, so "/a/" and "/a" count as equal and hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tsc1
{
    class MyUri
    {
        private string raw = "";

        public MyUri(string rawUri)
        {
            this.raw = rawUri;

        }

        /// <summary>
        /// Characters other than '/' build up in current, which is flushed at each '/' and at the
        /// last character, so "/a/b" yields ["a","b"] and "/" yields an empty array.
        /// </summary>
        private string[] segmentize()
        {
            if (raw.Length == 0) throw new Exception("Empty uri");
            if(raw[0] != '/') throw new Exception("Missing root slash");

            var segments = new List<string>();
            string current = "";

            for (int i = 0; i < raw.Length; i++)
            {
                if (i > 0) if (raw[i - 1] == '/' && raw[i] == '/') throw new Exception("Slash sequence");
                if (raw[i] == ' ') throw new Exception("Space character");

                if(raw[i] != '/') current += raw[i];
                if(raw[i] == '/' || i == raw.Length - 1)
                {
                    if (current != "") segments.Add(current);
                    current = "";
                }
            }

            return segments.ToArray();
        }

        public string[] Segments
        {
            get
            {
                return this.segmentize();
            }
        }

        public string RawUri
        {
            get
            {
                return this.raw;
            }
        }

        /// <summary>
        /// Equal only when both sides split to the same segments in the same order; an invalid raw
        /// value on either side makes this throw rather than return false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as MyUri;
            if (other == null) return false;
            var mine = this.Segments;
            var his = other.Segments;
            if (mine != null && his != null)
                if (mine.Length == his.Length)
                {
                    int count = 0;
                    for (int i = 0; i < mine.Length; i++)
                        if (mine[i] == his[i]) count++;
                    if (count == mine.Length) return true;
                }
            return false;
        }


        public override int GetHashCode()
        {
            return string.Join("/", this.Segments).GetHashCode();
        }

    }
}
