/*
 * Loads a script into a dictionary of blocks keyed by full file path plus a "#label" part, either
 * by parsing text files or by reading the precompiled binary form that Save writes. The
 * constructor reads the start file, then follows static block references to further files, batch
 * by batch, until no new file turns up. It then calls Optimize, which rewrites each block's
 * statements, drops blocks no start block can reach once every reference is static, and seals
 * every block. Execute steps an ExecutingContext until it reports the end, and Save writes a
 * "!PreComp=" marker followed by paths relative to the main file's folder, which Load reverses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using ExprParser;
using ExprParser_implementation______;
using PABCSystem;
using System.Collections;
using System.Globalization;
using StmParser;

namespace StmParser
{
    /// <summary>
    /// Загруженый файл скрипта
    /// </summary>
    public class Script
    {
        /// <summary>
        /// Путь к файлу скрита с которого начинается выполнение
        /// </summary>
        public string read_start_lbl_name;

        /// <summary>
        /// Paths already read. ReadFile checks this set so that each file is read at most once;
        /// Optimize drops the set once every reference is static.
        /// </summary>
        public HashSet<string> LoadedFiles;

        /// <summary>
        /// Keys are a full path followed by a label that starts with "#". A file's first, unlabeled
        /// block uses the key path + "#", and the block that follows each call gets the key "#%n".
        /// </summary>
        public Dictionary<string, StmBlock> Blocks;

        /// <summary>
        /// Reset to false in InitFields. While it is false, Optimize treats every block as a start
        /// block, so no block is pruned.
        /// </summary>
        public bool start_pos_def;

        public StopCallback stoped;

        #region Export

        public OutputSink Output;

        #endregion

        public SuspendCallback susp_called;

        internal static NumberFormatInfo NumberFormat;

        protected internal static char[] SpaceChars;
        protected internal static char[] TabChars;
        protected internal static char[] CommaChars;
        protected internal static char[] QuoteChars;
        protected internal static char[] NewlineChars;
        protected internal static char[] SemicolonChars;
        protected internal static char[] EqualsChars;
        protected internal static char[] HashChars;
        protected internal static char[] BackslashChars;

        #region Optimization

        public void InitFields()
        {
            // The name is defaulted to "" only when it is still null; the public constructor then
            // replaces it with the full path.
            if (read_start_lbl_name == null) read_start_lbl_name = "";
            LoadedFiles = new HashSet<string>();
            Blocks = new Dictionary<string, StmBlock>();
            start_pos_def = false;
        }

        /// <summary>
        /// Each leading "..\" in p2 takes one directory off p1 before the two are joined. For
        /// example, "C:\a\b" or "C:\a\b\" with "..\c.txt" gives "C:\a\c.txt".
        /// </summary>
        internal static string CombinePaths(string p1, string p2)
        {
            // Only the backslash form "..\" is recognized. For example, p1 "C:\a\b" with p2
            // "..\..\c.txt" first gives "C:\a" and "..\c.txt", then "C:\" and "c.txt", and
            // Path.Combine yields "C:\c.txt".
            while(p2.StartsWith("..\\"))
            {
                p1 = Path.GetDirectoryName(p1.TrimEnd('\\', '/'));
                p2 = p2.Remove(0, 3);
            }
            return Path.Combine(p1, p2);
        }

        /// <summary>
        /// Загрузка скомпилированного скрипта из потока
        /// </summary>
        /// <param name="main_path">Путь к основному файлу</param>
        /// <param name="br">Поток загрузки</param>
        public void Load(string main_path, BinaryReader br)
        {
            // Save stored only the main file's name. A file entry equal to that name is replaced
            // by the current main file's name, so the script still loads after the main file is
            // renamed.
            var saved_main = br.ReadString();
            var main_name = main_path
                .Split(new char[] { '\\', '/' })
                .Last();
            // From here on, main_path is the folder that every stored relative path is combined
            // with.
            main_path = Path.GetDirectoryName(main_path);
            // Every block of every file is created before any block is loaded. Then s.Load can
            // resolve references by index to blocks that appear later, in this file or another.
            var sbs = new StmBlock[br.ReadInt32()];
            for (var j = 0; j < sbs.Length; j++)
            {
                sbs[j] = new StmBlock(this);
            }
            var id = 0;
            int file_count = br.ReadInt32();
            // Each file entry holds a relative path, a block count, and then, for each block, its
            // label without "#" followed by the block body. The index id runs across all files,
            // matching the order Save wrote them, so block references by index resolve to the same
            // blocks.
            for (var i = 1; i <= file_count; i++)
            {
                string fpath = br.ReadString();
                if (fpath == saved_main)
                    fpath = main_name;
                fpath = CombinePaths(main_path, fpath);
                var bl_ct = br.ReadInt32();
                for (var j = 0; j < bl_ct; j++)
                {
                    var s = sbs[id++];
                    s.fname = fpath;
                    s.lbl = "#" + br.ReadString();
                    Blocks.Add(fpath + s.lbl, s);
                    s.Load(br, sbs);
                    s.Seal();
                }
            }
        }

        /// <summary>
        /// Добавление в список файла и его последующее чтение них, пока список не останется пустым
        /// </summary>
        /// <param name="context">Можно передать любое значение, возможно, пригодится для отображения контекста ошибки
        /// #Защита от зацикливания на добавлении файлов</param>
        internal void ReadFile(object context, string path, List<StmBlock> new_blocks)
        {
            // HashSet.Add returns false for a path already read, which ends the call here and
            // stops files that refer to each other from being read forever.
            if (!LoadedFiles.Add(path)) return;

            FileInfo file = new FileInfo(path);
            if (!file.Exists) throw new RefFileNotFound(context, file.FullName);
            var full_path = file.FullName;
            var fs = file.OpenRead();
            StreamReader sr = new StreamReader(fs);
            const string precomp_str = "!PreComp=";
            var marker = new char[precomp_str.Length];
            // A file shorter than the marker fills fewer chars, and the rest stay '\0', so it is
            // read as text.
            sr.ReadBlock(marker, 0, marker.Length);
            if (new String(marker) == precomp_str)
            {
                // The StreamReader may have buffered well past the marker, so the position is set
                // explicitly to just after its nine ASCII bytes before binary reading starts.
                fs.Position = marker.Length;
                BinaryReader br = new BinaryReader(fs);
                Load(full_path, br);
                fs.Close();
            }
            else
            {
                // The first reader has already consumed buffered data, so the stream is rewound
                // and read again through a new reader.
                fs.Position = 0;
                sr = new StreamReader(fs);
                String text = sr.ReadToEnd();
                var lines = text.Remove(new String[] { "\r" }).Split(new char[] { '\n' });
                sr.Close();
                var current_bl = new StmBlock(this);
                var bl_key = full_path + @"#";
                // Numbers the return-point blocks "#%0", "#%1", and so on. Labels may not contain
                // '%' (checked below), so these keys cannot clash with user labels.
                int ret_lbl_count = 0;
                // Set after a context-jump statement. Until the next label, statements that cannot
                // be reached are skipped.
                bool unreachable = false;
                foreach (var l in lines)
                {
                    if (l == "")
                        continue;
                    var first_word = l.SmartSplit(" ", 2)[0];
                    // A label line closes the current block under the previous key and starts a
                    // new one. The new block becomes the old block's next only when control can
                    // fall through, that is, when the old block did not end in a jump.
                    if (first_word.StartsWith("#"))
                    {
                        if (first_word.Contains("%"))
                            throw new InvalidLabelCharactersException(current_bl, first_word, '%');
                        Blocks.Add(bl_key, current_bl);
                        current_bl.fname = full_path;
                        // The label is the part of the key from the first '#' on, for example
                        // "C:\s\a.txt#loop" gives "#loop".
                        current_bl.lbl = bl_key.Remove(0, bl_key.IndexOf('#'));
                        if (unreachable)
                        {
                            current_bl.Seal();
                            current_bl = new StmBlock(this);
                            unreachable = false;
                        }
                        else
                        {
                            current_bl.Seal();
                            current_bl.next = new StmBlock(this);
                            current_bl = current_bl.next;
                        }
                        bl_key = full_path + first_word;
                        continue;
                    }
                    var words = l.SmartSplit(" ", -1);
                    // Lines are skipped when StmBase.FromString returns null or while the code is
                    // unreachable.
                    if (first_word != "" && !unreachable && StmBase.FromString(current_bl, first_word, words) is var stm && stm != null)
                    {
                        current_bl.Statements.Add(stm);
                        // A call ends its block. The new block linked as next gets a "#%n" key and
                        // serves as the place execution continues after the call.
                        if (stm is ICallOper)
                        {
                            Blocks.Add(bl_key, current_bl);
                            current_bl.fname = full_path;
                            current_bl.lbl = bl_key.Remove(0, bl_key.IndexOf('#'));
                            current_bl.Seal();
                            current_bl.next = new StmBlock(this);
                            current_bl = current_bl.next;
                            bl_key = String.Format(@"{0}#%{1}", full_path, ret_lbl_count);
                            ret_lbl_count++;
                        }
                        else if (stm is IContextJumpOper) unreachable = true;
                    }
                }
                // The last block is registered under whatever key is pending. Blocks.Add throws
                // ArgumentException if that key, such as a repeated label in one file, is already
                // present.
                current_bl.fname = full_path;
                current_bl.lbl = bl_key.Remove(0, bl_key.IndexOf('#'));
                current_bl.Seal();
                Blocks.Add(bl_key, current_bl);
                // Every block registered for this file is handed to ReadFileBatch so that its
                // references can be followed.
                new_blocks.AddRange(Blocks.Values.Where(b => b.fname == full_path));
            }
        }

        internal void ReadFileBatch(object context, string path)
        {
            List<StmBlock> new_blocks = new List<StmBlock>();
            ReadFile(context, path, new_blocks);
            // The loop ends once a pass finds no new files. The loop is a batch over the blocks
            // that ReadFile placed in new_blocks.
            bool batch = true;
            while(batch)
            {
                batch = false;
                var to_add = new_blocks.ToArray();
                new_blocks.Clear();
                foreach (var bl in to_add)
                {
                    // The trailing backslash makes CombinePaths join the reference inside this
                    // folder.
                    var folder = Path.GetDirectoryName(bl.fname) + @"\";
                    foreach(var r in bl.GetAllFRefs())
                        if (r is StaticStmBlockRef static_ref)
                        {
                            var fn = static_ref.lbl;
                            if (fn == "")
                                continue;
                            // The part before '#' is a path relative to the referring block's
                            // folder. For example, lbl "..\lib.txt#f" in folder "C:\s\x\" gives
                            // "C:\s\lib.txt". ReadFile ignores files it has already read.
                            ReadFile(null, Script.CombinePaths(folder, fn.Split(new[] {'#'}, 2)[0]), new_blocks);
                        }
                }
                batch = new_blocks.Count != 0;
            }
        }

        #endregion

        public IEnumerable<StmBlockRef> GetBlockRefs(StmBlock b)
            => b.GetAllFRefs();
        public bool IsStaticRef(StmBlockRef b)
            => b is StaticStmBlockRef;
        public StmBlock ResolveStaticBlock(StmBlockRef b)
            => (b as StaticStmBlockRef).bl;
        public StmBlock ResolveStaticBlockAlt(StmBlockRef b)
            => (b as StaticStmBlockRef).bl;

        /// <summary>
        /// In each pass, every block's Statements is replaced by the list GetBlockChain builds, and
        /// next is cleared when that call returns true. Passes repeat until one leaves every
        /// block's list equal to what it was before.
        /// </summary>
        public void Optimize()
        {
            bool unchanged;
            do
            {
                unchanged = true;
                foreach (StmBlock b in Blocks.Values)
                {
                    var chain = new List<StmBase>();
                    if (StmParser_implementation______.StmParser_implementation______.GetBlockChain(b, new List<StmBlock>(), chain, new List<int>())) b.next = null;
                    unchanged = unchanged && b.Statements.SequenceEqual(chain);
                    b.Statements = chain;
                }
            }
            while (!unchanged);

            // Pruning happens only when every reference in every block is static, so that each
            // target can be resolved here.
            if (Blocks.Values.SelectMany(GetBlockRefs).All(IsStaticRef))
            {
                LoadedFiles = null;

                #region Блоки связанные с начальным

                // The seed set is every StartPos block, or every block when no start position is
                // defined, together with the blocks each one refers to and its next. A null next
                // can enter the set and is removed inside the loop.
                var reachable = new HashSet<StmBlock>();
                foreach(var b in Blocks.Values)
                    if (b.StartPos || !start_pos_def)
                    {
                        reachable.Add(b);
                        reachable.UnionWith(b.GetAllFRefs().Select(ResolveStaticBlock));
                        reachable.Add(b.next);
                    }

                int count;
                // Repeats until a pass adds no block, comparing the set's size before and after.
                do
                {
                    count = reachable.Count;
                    reachable.Remove(null);
                    foreach (var b in reachable.ToList())
                        if (b.StartPos || !start_pos_def)
                        {
                            reachable.Add(b);
                            reachable.UnionWith(b.GetAllFRefs().Select(ResolveStaticBlockAlt));
                            reachable.Add(b.next);
                        }
                }
                while (count != reachable.Count);

                #endregion

                // The dictionary is copied with ToList so that entries can be removed while
                // iterating.
                foreach (var k_v in Blocks.ToList())
                {
                    if (!reachable.Contains(k_v.Value)) Blocks.Remove(k_v.Key);
                }
            }

            // Sealing runs last, after statements have been rewritten and unreachable blocks
            // removed.
            foreach (var b in Blocks.Values)
            {
                b.Seal();
            }
        }

        /// <summary>
        /// Загрузка скрипта из файла
        /// #Важное изменение - код сразу же оптимизируется перед использованием (корректность директив)
        /// </summary>
        /// <param name="fname"></param>
        public Script(string fname)
        {
            InitFields();
            // A full path makes the start key match the full paths that ReadFile uses in block
            // keys.
            read_start_lbl_name = Path.GetFullPath(fname);
            ReadFileBatch(null, read_start_lbl_name);
            Optimize();
        }

        protected internal Script()
        {
            InitFields();
        }

        static Script()
        {
            NumberFormat = new NumberFormatInfo();
        }

        /// <summary>
        /// Выполняет загруженный скрипт
        /// </summary>
        public void Execute(string entry_point)
        {
            // An entry point without '#' selects the file's unlabeled first block, for example
            // "C:\s\a.txt" becomes "C:\s\a.txt#". The indexer throws KeyNotFoundException for a
            // key that is not present.
            if(!entry_point.Contains("#"))
                entry_point += "#";
            // 10000 is the call-stack depth at which Push throws RecursionTooBig.
            ExecutingContext e_cont = new ExecutingContext(this, Blocks[entry_point], 10000);
            // ExecuteNext returns false only when the current block is null and the call stack is
            // empty.
            while (e_cont.ExecuteNext())
            {
            }
            if (stoped != null) stoped();
        }
        public void Execute()
        {
            Execute(read_start_lbl_name);
        }

        /// <summary>
        /// Splits a key at its first '#', for example "C:\s\a.txt#loop" gives ["C:\s\a.txt",
        /// "loop"], paired with its block.
        /// </summary>
        protected internal Tuple<string[], StmBlock> SplitLabelKey(KeyValuePair<string, StmBlock> a)
            => Tuple.Create(a.Key.Split(new[] { '#' }, 2), a.Value);
        protected internal string GetFilePart(Tuple<string[], StmBlock> a)
        {
            return a.Item1[0];
        }
        protected internal Tuple<string, StmBlock> GetLabelPart(Tuple<string[], StmBlock> a)
            => Tuple.Create(a.Item1[1], a.Item2);

        /// <summary>
        /// Shared leading segments are kept, each remaining p1 segment adds "..\", and the rest of
        /// p2 is appended. For example, p1 "C:\s\x" and p2 "C:\s\b.txt" share 2 segments, giving
        /// "..\b.txt".
        /// </summary>
        internal static string GetRelativePath(string p1, string p2)
        {
            var p1_parts = p1.Split(new[] { '\\', '/' });
            var p2_parts = p2.Split(new[] { '\\', '/' });
            // This counts the leading segments both paths share, up to the first difference.
            var shared = p1_parts.Numerate(0).TakeWhile(a => a.Item1 < p2_parts.Length && p2_parts[a.Item1] == p1_parts[a.Item1]).Count();
            var sb = new StringBuilder();
            for (int i = 1; i <= p1_parts.Length - shared; i++)
                sb.Append(@"..\");
            foreach (var s in p2_parts.Skip(shared)) 
            { 
                sb.Append(s); 
                sb.Append(@"\");  
            }
            // Removes the separator appended after the last segment.
            sb.Length--;
            return sb.ToString();
        }

        public void Save(Stream str)
        {
            // The writer is flushed before the BinaryWriter writes, so the marker comes first on
            // the stream. StreamWriter's default UTF-8 encoding without a BOM gives the nine bytes
            // that Load skips.
            StreamWriter sr = new StreamWriter(str);
            sr.Write("!PreComp=");
            sr.Flush();
            BinaryWriter bw = new BinaryWriter(str);
            var main_path = read_start_lbl_name.Split(new[] { '#' })[0];
            var main_dir = main_path.Split(new[] { '\\', '/' }).SkipLast(1).JoinIntoString("\\");
            // Only the main file's name is stored; Load compares file entries against it.
            bw.Write(main_path.Split(new[] { '\\', '/' }).Last());
            var files = Blocks
                .Select(SplitLabelKey)
                .GroupBy(GetFilePart, GetLabelPart)
                .ToList();
            // Block ids index all blocks in the order they are written, whichever file holds them.
            bw.Write(Blocks.Count);
            bw.Write(files.Count);
            foreach (var file in files)
            {
                // Paths are relative to the main file's folder, and Load combines them with its
                // own main folder, so the whole set of files can move together.
                bw.Write(GetRelativePath(main_dir, file.Key));
                var blocks = file.ToList();
                bw.Write(blocks.Count);
                foreach (var b in blocks)
                {
                    bw.Write(b.Item1);
                    b.Item2.Save(bw);
                }
            }
            // The stream passed in is closed here, so callers cannot write to it afterwards.
            str.Close();
        }

    }
}
