/*
 * Directive statement naming other script files to load. Save writes the base header, two type
 * bytes, a count and each name, and Load reads the count and names back. Optimize has scr read
 * each file relative to the owning block's directory and returns null.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace StmParser
{
	public class DrctFRef : DrctStmBase, IFileRefStm
	{
		public string[] FileNames;
		
		protected internal DrctFRef()
		{
			InitDefaults();
		}
		
		public static DrctStmBase Load(BinaryReader br)
		{
			var res = new DrctFRef();
			
			var len = br.ReadInt32();
			// The array is pre-filled with empty strings, and each entry is then replaced by a
			// string read in order.
			res.FileNames = new string[len].Select(s => "").ToArray();
			for (var i = 0; i < res.FileNames.Length; i++)
				res.FileNames[i] = br.ReadString();
			
			return res;
		}
		
		public DrctFRef(string[] par)
		{
			InitDefaults();
			
			FileNames = par;
		}
		
		protected internal StmBlockRef CreateBlockRef(string s)
		{
			return new DynamicStmBlockRef(new SInputSValue(s)).Optimize(OwnerBlock);
		}
		
		public IEnumerable<StmBlockRef> GetRefs()
		{
			return FileNames.Select(CreateBlockRef);
		}
		
		public override StmBase Optimize(List<string> nvn, List<string> svn)
		{
			foreach(var s in FileNames)
				scr.ReadFileBatch(null, Script.CombinePaths(Path.GetDirectoryName(OwnerBlock.fname) + @"\", s.Split(new[] {'#'}, 2)[0]));
			
			return null;
		}
		
		public override void Save(BinaryWriter bw)
		{
			base.Save(bw);
			
			bw.Write((byte)0x1);
			bw.Write((byte)0x01); // DrctFRef tp
			
			bw.Write(FileNames.Length);
			foreach (var s in FileNames)
				bw.Write(s);
		}
		
		public void InitDefaults()
		{
		}
	}
}
