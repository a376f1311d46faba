/*
 * Loads a directory tree into a tree of Lib nodes and lets the user browse it in the console. The
 * Lib constructor reads folders recursively: a folder containing main.sac becomes a ScriptFile,
 * and any other folder becomes a child Lib that links back through root. AskUser prints one level
 * of the tree and loops until the user picks a Lib or a ScriptFile, matched by name or by number.
 * LibrarySearch does the name matching.
 */
using System;
using PABCSystem;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace ScriptLibrary
{
public class LibrarySearch

{
public string Query;

public void EnsureQuery()
{
if (string.IsNullOrEmpty(Query)) Query = "";
}

public bool MatchesScript(ScriptFile script)

{
// Exact match against the lowercased name, so it only succeeds if the caller has already
// lowercased Query, as AskUser does.
return(script.name.ToLower()==this.Query);

}
public bool MatchesLib(Lib lib)

{
return(lib.name.ToLower()==this.Query);

}
public LibrarySearch(){EnsureQuery();}static LibrarySearch(){}}
public class Lib

{
internal string path;
internal string name;
internal Lib root;
internal List<Lib> SubLibs;
internal List<ScriptFile> Scripts;
public void InitializeCollections()
{
if (string.IsNullOrEmpty(path)) path = "";
if (string.IsNullOrEmpty(name)) name = "";
SubLibs = new List<Lib>();
Scripts = new List<ScriptFile>();
}

internal object AskUser()

{
// Holds the result, which is either a Lib or a ScriptFile.
object choice=null;

var line=new ConsoleLine();


Console.Clear();
PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|CurrLib"),name);

if (root!=null) PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|RootLib"),root.name);

PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.ahd('=',Program.WindowWidth));
// line.Row follows the number of printed rows, so ClearRow can reuse the row just below the menu
// for error messages. For example, with no root and two sub-libraries, Row is 2 + 1 + 2 = 5.
line.Row=(root!=null?3:2);

var empty=true;
if (SubLibs.Count>0)
{
PABCSystem.PABCSystem.Writeln(LocaleData.LocaleData.Translate("LibView|SubLibs"));
for (int  i =0  ;i <= SubLibs.Count-1 ; i ++)

PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|LibElement"),i,SubLibs[i].name);
line.Row += (1+SubLibs.Count);
empty=false;
}
if (Scripts.Count>0)
{
if (!empty)

PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.ahd('-',Program.WindowWidth));
PABCSystem.PABCSystem.Writeln(LocaleData.LocaleData.Translate("LibView|Scripts"));
for (int  i =0  ;i <= Scripts.Count-1 ; i ++)

PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|LibElement"),i+SubLibs.Count,Scripts[i].name);
line.Row += (Scripts.Count+(!empty?2:1));
empty=false;
}
if (root!=null)
{
if (!empty)

PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.ahd('-',Program.WindowWidth));
PABCSystem.PABCSystem.Writeln(LocaleData.LocaleData.Translate("LibView|LibBack"));
line.Row += (!empty?2:1);
empty=false;
}
if (!empty)
{
PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.ahd('=',Program.WindowWidth));
line.Row++;
}
while(true){

var search=new LibrarySearch();
search.Query=PABCSystem.PABCSystem.ReadlnString(LocaleData.LocaleData.Translate("LibView|Read")).ToLower();
// Without a root, "back" leaves choice null and then falls through to the name and number checks.
if (search.Query=="back") choice=root;
// Sub-libraries are searched before scripts, so if names are the same, the sub-library wins.
if (choice==null) choice=SubLibs.Where(search.MatchesLib).FirstOrDefault();
if (choice==null) choice=Scripts.Where(search.MatchesScript).FirstOrDefault();
if (choice!=null)break;
var id=0;
if (PABCSystem.PABCSystem.TryStrToInt(search.Query, ref id))
{
// Numbering puts sub-libraries first and scripts after them. For example, with 2 sub-libraries and
// 3 scripts, id 3 selects Scripts[1]. The id -1 is accepted only when a root exists.
if (id< (root!=null?-1:0) || id>=SubLibs.Count+Scripts.Count)
{
line.ClearRow();
PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|InvalidId"),id);
}
else
{
if (id==-1) choice=root;
else
 if (id>=SubLibs.Count) choice=Scripts[id-SubLibs.Count];
else choice=SubLibs[id];
break;
}
}
else
{
line.ClearRow();
PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|AnsNotDef"),search.Query);
}
}
return choice;
}

/// <summary>
/// dir defaults to "lib". InitializeCollections must run first so that the lists exist before the
/// loop fills them.
/// </summary>
internal Lib([System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.DefaultParameterValue("lib")]string dir,Lib root){
InitializeCollections();

path=dir;
name=Path.GetFileName(dir);
this.root=root;
foreach (var sdir in Directory.EnumerateDirectories(dir))
{
// A folder holding main.sac is a script. Any other folder is loaded recursively as a sub-library,
// so the whole tree is read here.
if (File.Exists(sdir+"\\main.sac"))
Scripts.Add(new ScriptFile(sdir));
else SubLibs.Add(new Lib(sdir,this));
}
// Shrinks each list's capacity to its final count, since the tree is not added to after loading.
SubLibs.Capacity=SubLibs.Count;
Scripts.Capacity=Scripts.Count;
}
internal string Name{get{return name;}set{name=value;}}
internal Lib Root{get{return root;}set{root=value;}}
internal List<Lib>SubLibraryList{get{return SubLibs;}set{SubLibs=value;}}
internal List<ScriptFile>ScriptList{get{return Scripts;}set{Scripts=value;}}
static Lib(){}}
}
