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

public bool MatchesScript(ScriptFile a)

{
ScriptFile b=a;
return(b.name.ToLower()==this.Query);

}
public bool MatchesLib(Lib a)

{
Lib b=a;
return(b.name.ToLower()==this.Query);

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
object a=null;

var b=new ConsoleLine();


Console.Clear();
PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|CurrLib"),name);

if (root!=null) PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|RootLib"),root.name);

PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.ahd('=',Program.WW));
// Row counts lines printed so far: the current name, the optional parent name and the separator.
// This gives 2 or 3.
b.Row=(root!=null?3:2);

var d=true;
if (SubLibs.Count>0)
{
PABCSystem.PABCSystem.Writeln(LocaleData.LocaleData.Translate("LibView|SubLibs"));
for (int  o =0  ;o <= SubLibs.Count-1 ; o ++)

PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|LibElement"),o,SubLibs[o].name);
// This adds one heading line plus one line per sub-library.
b.Row += (1+SubLibs.Count);
d=false;
}
if (Scripts.Count>0)
{
if (!d)

PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.ahd('-',Program.WW));
PABCSystem.PABCSystem.Writeln(LocaleData.LocaleData.Translate("LibView|Scripts"));
for (int  x =0  ;x <= Scripts.Count-1 ; x ++)

PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|LibElement"),x+SubLibs.Count,Scripts[x].name);
// This adds the heading and entries, plus one more for the dash separator when something was
// printed above.
b.Row += (Scripts.Count+(!d?2:1));
d=false;
}
if (root!=null)
{
if (!d)

PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.ahd('-',Program.WW));
PABCSystem.PABCSystem.Writeln(LocaleData.LocaleData.Translate("LibView|LibBack"));
// Typing -1 selects the parent, so its line is counted along with the optional separator.
b.Row += (!d?2:1);
d=false;
}
if (!d)
{
PABCSystem.PABCSystem.Write(PABCSystem.PABCSystem.ahd('=',Program.WW));
b.Row++;
}
var e=new Action(b.ClearRow);
while(true){

var bw=new LibrarySearch();
bw.Query=PABCSystem.PABCSystem.ReadlnString(LocaleData.LocaleData.Translate("LibView|Read")).ToLower();
// When there is no parent, "back" finds nothing here and falls through to the name lookup.
if (bw.Query=="back") a=root;
// Names are matched before numbers, so a folder named like a number wins over that index.
if (a==null) a=SubLibs.Where(bw.MatchesLib).FirstOrDefault();
if (a==null) a=Scripts.Where(bw.MatchesScript).FirstOrDefault();
if (a!=null)break;
var by=0;
if (PABCSystem.PABCSystem.TryStrToInt(bw.Query, ref by))
{
// -1 is accepted only when a parent exists.
if (by< (root!=null?-1:0) || by>=SubLibs.Count+Scripts.Count)
{
e();
PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|InvalidId"),by);
}
else
{
if (by==-1) a=root;
else
 if (by>=SubLibs.Count) a=Scripts[by-SubLibs.Count];
else a=SubLibs[by];
break;
}
}
else
{
e();
PABCSystem.PABCSystem.WritelnFormat(LocaleData.LocaleData.Translate("LibView|AnsNotDef"),bw.Query);
}
}
// The loop exits only on a match, so this returns a Lib or a ScriptFile and never null.
return a;
}

internal Lib([System.Runtime.InteropServices.Optional][System.Runtime.InteropServices.DefaultParameterValue("lib")]string dir,Lib root){
InitializeCollections();

path=dir;
name=Path.GetFileName(dir);
this.root=root;
string dir2="";
foreach (var sdir in Directory.EnumerateDirectories(dir))
{
dir2=sdir;
// A folder holding main.sac is a script. Any other folder is loaded recursively as a sub-library,
// so the whole tree is read here.
if (File.Exists(dir2+"\\main.sac"))
Scripts.Add(new ScriptFile(dir2));
else SubLibs.Add(new Lib(dir2,this));
}
SubLibs.Capacity=SubLibs.Count;
Scripts.Capacity=Scripts.Count;
}
internal string Name{get{return name;}set{name=value;}}
internal Lib Root{get{return root;}set{root=value;}}
internal List<Lib>SubLibraryList{get{return SubLibs;}set{SubLibs=value;}}
internal List<ScriptFile>ScriptList{get{return Scripts;}set{Scripts=value;}}
static Lib(){}}
}
