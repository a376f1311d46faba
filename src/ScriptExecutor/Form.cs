/*
 * Runs one script on its own thread under a small window that lets the user pause and resume it.
 * The constructor builds the Script and a thread that suspends itself before executing. It then
 * lays out the output box, Running checkbox, Set key and Precompile buttons and key list, starts
 * the script and hotkey-watcher threads, and runs the message loop, so it returns only after the
 * window closes. The pause key list is shared by two threads: the watcher polls GetKeyState to
 * toggle the script, and a recording thread started by Set key rewrites the list while the watcher
 * is suspended. Errors are printed, a line is read, and the program halts.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using PABCSystem;

using StmParser;

using LocaleData;

using PABCSystem_implementation______;

namespace ScriptExecutor
{
	/// <summary>
	/// Options for the form constructor; DisableDebug clears the single debug flag.
	/// </summary>
	public struct ExecParams
	{
		public bool debug;
		
		public void DisableDebug()
		{
			debug = false;
		}
		
		public void Reset()
		{
			
		}
	}
	
	public class ScriptExecutionForm: Form
	{
		/// <summary>
		/// Скрипт
		/// </summary>
		internal Script ScriptInstance;
		/// <summary>
		/// стационарный поток для выполнения скрипта
		/// </summary>
		internal Thread ScriptThread;
		
		/// <summary>
		/// The thread that ran the constructor, which also runs this form's message loop.
		/// </summary>
		internal Thread form_thr;
		
		protected internal Script ScriptHandle
		{
			get{ return ScriptInstance; }
			set{ ScriptInstance = value; }
		}
		protected internal Thread ScriptThreadHandle
		{
			get{ return ScriptThread; }
			set{ ScriptThread = value; }
		}
		protected internal Thread FormThreadHandle
		{
			get{ return form_thr; }
			set{ form_thr = value; }
		}
		protected internal List<byte> PauseKeysHandle
		{
			get{ return pause_keys; }
			set{ pause_keys = value; }
		}
		protected internal Thread PauseThreadHandle
		{
			get{ return pause_thr; }
			set{ pause_thr = value; }
		}
		
		/// <summary>
		/// Правый шифт = A2, левый = A1
		/// </summary>
		[DllImport("User32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "GetKeyState", ExactSpelling = false)]
		public static extern byte GetKeyState(byte nVirtKey);
		
		/// <summary>
		/// Static, so every form shares it and each InitPauseKeys call replaces it.
		/// </summary>
		internal static byte[] PauseKeyCodes;
		public void InitPauseKeys()
		{
			// The default combination is the single key 192, which the key list shows as "~".
			PauseKeyCodes = new byte[] { 192 };
			pause_keys = PABCSystem.PABCSystem.Lst(PauseKeyCodes);
		}
		
		internal List<byte> pause_keys;
		
		internal Thread pause_thr;
		
		/// <summary>
		/// Used with SkipWhile to find the first path segment equal to lib, compared
		/// case-insensitively.
		/// </summary>
		protected internal bool IsNotLib(string s)
		{
			return s.ToLower() != "lib";
		}
		
		internal ScriptExecutionForm(string entry_point, ExecParams ep = default(ExecParams))
		{
			InitPauseKeys();
			try
			{
				ScriptInstance = new Script(entry_point);
				// The thread suspends itself first, so the script starts only once Running is
				// checked or the hotkey is pressed, both of which resume it.
				ScriptThread = new Thread(
					delegate()
					{
						try
						{
							this.ScriptThread.Suspend();
							this.ScriptInstance.Execute();
						}
						catch (Exception e)
						{
							PABCSystem.PABCSystem.Writeln(e);
							PABCSystem.PABCSystem.Readln();
							PABCSystem.PABCSystem.Halt();
						}
					});
				form_thr = Thread.CurrentThread;
				
				var Output = new RichTextBox();
				this.Controls.Add(Output);
				Output.ReadOnly = true;
				Output.WordWrap = false;
				Output.Font = new Font("Courier New", 8);
				Output.Multiline = true;
				// Courier New is monospaced, so the box fits 80 columns and 30 rows of a single
				// space's measured size.
				using (var g = this.CreateGraphics())
					Output.Bounds = new Rectangle(10, 10, PABCSystem.PABCSystem.Ceil(g.MeasureString(" ", Output.Font).Width * 80), PABCSystem.PABCSystem.Ceil(g.MeasureString(" ", Output.Font).Height * 30));
				
				var Running = new CheckBox();
				this.Controls.Add(Running);
				Running.AutoSize = true;
				Running.Text = LocaleData.LocaleData.Translate("Running");
				Running.Checked = false;
				Running.Top = 10;
				Running.Left = Output.Right + 10;
				
				var SetKey = new Button();
				this.Controls.Add(SetKey);
				SetKey.AutoSize = true;
				SetKey.Text = LocaleData.LocaleData.Translate("SetKey");
				SetKey.Top = 10;
				SetKey.Left = Running.Right + 10;
				
				// Centres the checkbox on the button; e.g. a 23 px button and a 17 px checkbox
				// move it down 3 px.
				Running.Top += (SetKey.Height - Running.Height) / 2;
				
				var PreComp = new Button();
				this.Controls.Add(PreComp);
				SetKey.AutoSize = true;
				PreComp.Text = LocaleData.LocaleData.Translate("PreCompile");
				PreComp.Top = SetKey.Bottom + 10;
				PreComp.Left = Running.Left;
				// The button spans from the checkbox's left edge to the Set key button's right
				// edge.
				PreComp.Width = SetKey.Right - PreComp.Left;
				PreComp.Click +=
						delegate
						{
							var svd = new SaveFileDialog();
							svd.Filter = LocaleData.LocaleData.Translate("PreCompFileFilter");
							// Cancelling the dialog saves nothing; otherwise the script is written
							// to the chosen file's stream.
							if (svd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
							ScriptInstance.Save(svd.OpenFile());
						};
				
				var KeyList = new RichTextBox();
				this.Controls.Add(KeyList);
				KeyList.Top = PreComp.Bottom + 10;
				KeyList.Left = PreComp.Left;
				KeyList.Width = PreComp.Width;
				KeyList.ReadOnly = true;
				KeyList.WordWrap = false;
				KeyList.Multiline = true;
				
				Running.Click +=
					delegate
					{
						// The checkbox is disabled while keys are being recorded, so clicks then
						// neither resume nor suspend.
						if (!Running.Enabled) return;
						
						if (Running.Checked)
							this.ScriptThread.Resume();
						else
							this.ScriptThread.Suspend();
					};
				
				// Lists each pause key as "code : name", one per line. Names come from the switch,
				// letters and digits show the character itself, 96 to 105 show NUMPAD plus the
				// offset, and anything else shows ?; e.g. 65 gives "65 : A" and 99 gives "99 :
				// NUMPAD3".
				Action UpdateKeyList =
					delegate
					{
						var result = "";
						
						foreach (var key in pause_keys)
						{
							result += key + " : ";
							switch (key)
							{
									#region pain
								case 9:
									result += "Tab";
									break;
								case 20:
									result += "CapsLock";
									break;
								case 27:
									result += "Esc";
									break;
								case 91:
									result += "Win";
									break;
								case 144:
									result += "NumLock";
									break;
								case 16:
									result += "Shift";
									break;
								case 160:
									result += "LShift";
									break;
								case 161:
									result += "RShift";
									break;
								case 17:
									result += "Ctrl";
									break;
								case 162:
									result += "LCtrl";
									break;
								case 163:
									result += "RCtrl";
									break;
								case 18:
									result += "Alt";
									break;
								case 164:
									result += "LAlt";
									break;
								case 165:
									result += "RAlt";
									break;
								case 192:
									result += "~";
									break;
									#endregion
								default:
									if ((key >= 65 && key <= 90) || (key >= 48 && key <= 57))
										result += PABCSystem.PABCSystem.ChrAnsi(key).ToString();
									else if (key >= 96 && key <= 105)
										result += "NUMPAD" + (key - 96);
									else
										result += "?";
									break;
							}
							result += "\n";
						}
						
						// The text ends with a newline, so Split yields one more part than there
						// are keys: one key gives 2*13+5 = 31 px, capped so the list never extends
						// below the output box.
						KeyList.Height = PABCSystem.PABCSystem.Min(result.Split('\n').Length * 13 + 5, Output.Height - KeyList.Top + Output.Top);
						KeyList.Text = result;
					};
				UpdateKeyList();
				
				// Recording runs on its own thread so the UI thread stays free to service the
				// Invoke calls it makes.
				SetKey.Click +=
					delegate
					{
						new Thread(
							delegate()
							{
								if (!SetKey.Enabled) return;
								// Only one recording runs at a time; the hotkey watcher is
								// suspended so partial combinations cannot toggle the script.
								// The controls belong to the UI thread, so they are changed
								// through Invoke.
								lock (pause_keys)
								{
									this.Invoke(
										new Action(
											delegate()
											{
												SetKey.Enabled = false;
												Running.Enabled = false;
												Running.AutoCheck = false;
												
												KeyList.Focus();
											}));
									
									this.pause_thr.Suspend();
									
									// The query is lazy, so every Any or ToList polls all 256
									// codes afresh; the high bit of GetKeyState marks a key as
									// down.
									var down_keys = PABCSystem.PABCSystem.SeqGen(256, i => (byte)i).Where(k => (GetKeyState(k) & 128) == 128);
									while (down_keys.Any()) PABCSystem.PABCSystem.Sleep(1);
									while (!down_keys.Any()) PABCSystem.PABCSystem.Sleep(1);
									
									var last_keys = down_keys.ToList();
									var current_keys = new HashSet<byte>();
									// Every key seen down is added until all are released, and the
									// list is redrawn every 10 ms; e.g. pressing Ctrl (17), adding
									// Alt (18), then releasing both records 17 and 18 in sorted
									// order.
									while (last_keys.Any())
									{
										current_keys.UnionWith(last_keys);
										
										pause_keys.Clear();
										pause_keys.AddRange(current_keys.Sorted());
										this.Invoke(UpdateKeyList);
										
										PABCSystem.PABCSystem.Sleep(10);
										
										last_keys = down_keys.ToList();
									}
									
									// The watcher continues with the new list once resumed; the
									// controls are then re-enabled.
									this.pause_thr.Resume();
									
									this.Invoke(
										new Action(
											delegate()
											{
												Running.AutoCheck = true;
												SetKey.Enabled = true;
												Running.Enabled = true;
											}));
								}
							}).Start();
					};
				
				#region Size&Text
				// Sizes the window to the rightmost button plus a margin and to just below the
				// output box.
				this.Width = SetKey.Right + 25;
				this.Height = Output.Bottom + 48;
				
				// Only the part before any '#' names the file; it is made absolute and shown with
				// backslashes.
				this.Text = Path.GetFullPath(entry_point.Split('#')[0]).Replace('/', '\\');
				
				// Paths under a lib folder keep everything from the first lib segment, e.g.
				// C:\a\lib\b\main.sac becomes "SAC: lib\b\main.sac"; other paths keep just the
				// file name.
				if(this.Text.ToLower().Contains(@"\lib\"))
					this.Text = "SAC: " + this.Text.Split('\\').SkipWhile(IsNotLib).JoinIntoString(@"\");
				else
					this.Text = "SAC: " + this.Text.Split('\\').Last();
				#endregion
				
				#region !pause_thr
				// Each pass of the loop makes one toggle, resuming if the script is paused or
				// suspending it if it runs.
				pause_thr =
					new Thread(
						delegate()
						{
							while(true)
							{
								try
								{
									var down_keys = PABCSystem.PABCSystem.SeqGen(256, i => (byte)i).Where(k => (GetKeyState(k) & 128) == 128);
									var last_keys = new List<byte>();
									// Each toggle waits for the full combination to be pressed and
									// then released, so holding the keys fires once, not
									// repeatedly. The keys are copied before each look, as Set key
									// may refill the list while this thread is suspended.
									while (this.pause_keys.ToArray().Any(n => !last_keys.Contains(n)) & !Running.Checked) { PABCSystem.PABCSystem.Sleep(1); last_keys = down_keys.ToList(); }
									while (this.pause_keys.ToArray().Any(n => last_keys.Contains(n)) & !Running.Checked) { PABCSystem.PABCSystem.Sleep(1); last_keys = down_keys.ToList(); }
									// The waits also end when the user checks the box by hand;
									// this test then skips the resume, since the click handler
									// already did it.
									if (!Running.Checked)
									{
										this.ScriptThread.Resume();
										Running.Invoke(
											new Action(
												delegate()
												{
													Running.Checked = true;
												}));
									}
									while (this.pause_keys.ToArray().Any(n => !last_keys.Contains(n)) &  Running.Checked) { PABCSystem.PABCSystem.Sleep(1); last_keys = down_keys.ToList(); }
									while (this.pause_keys.ToArray().Any(n => last_keys.Contains(n)) &  Running.Checked) { PABCSystem.PABCSystem.Sleep(1); last_keys = down_keys.ToList(); }
									// Mirror of the resume step: a completed press-and-release
									// while running suspends the script and clears the checkbox.
									if (Running.Checked)
									{
										this.ScriptThread.Suspend();
										Running.Invoke(
											new Action(
												delegate()
												{
													Running.Checked = false;
												}));
									}
								}
								catch (Exception e)
								{
									PABCSystem.PABCSystem.Writeln(e);
									PABCSystem.PABCSystem.Readln();
									PABCSystem.PABCSystem.Halt();
								}
							}
						});
				#endregion
				
				// Script output arrives on the script thread, so each line is appended to the box
				// on the UI thread.
				ScriptInstance.Output += s =>
					Output.Invoke(
						new Action(
							() => Output.Text += (s + "\n")
						)
					);
				
				// Raised on the script thread itself, so it suspends the current thread to pause
				// execution; the checkbox is changed through Invoke.
				ScriptInstance.susp_called += delegate { Running.Invoke(new Action(delegate() { Running.Checked = false; })); Thread.CurrentThread.Suspend(); };
				// A stop from the script ends the whole process.
				ScriptInstance.stoped += PABCSystem.PABCSystem.Halt;
				// Both threads start before the message loop; Application.Run blocks until the
				// window closes.
				ScriptThread.Start();
				pause_thr.Start();
				System.Windows.Forms.Application.Run(this);
			}
			
			catch (Exception e)
			{
				// Any failure while building the form is printed, and the program halts after a
				// line is read.
				PABCSystem.PABCSystem.Writeln(e);
				PABCSystem.PABCSystem.Readln();
				PABCSystem.PABCSystem.Halt();
			}
		}
		
		/// <summary>
		/// Sets only the pause keys; no script, threads or controls are created.
		/// </summary>
		protected internal ScriptExecutionForm()
		{
			InitPauseKeys();
		}
	}
}
