/*
 * Provides a read-only text box that edits a time as HH:mm, a date as dd.MM.yyyy, or both
 * separated by a space, or that shows a fixed phrase, together with the bounded number type that
 * holds its hours and minutes. Keys reach DoKeys through ProcessCmdKey: digits overwrite the
 * character at the caret, and Up or Down step the field under it. Every Text change is routed from
 * OnTextChanged into WndProc, where ProcTime and ProcDate parse the text, clamp out-of-range
 * fields and write corrected text back through RestoreLastInput, which triggers another pass. The
 * hour and minute elements and _TheDate are kept in step, and element value changes call back into
 * ComposeIt to redraw.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Common
{
	/// <summary>
	/// Text positions are fixed by the formats: in DateTime mode characters 0–9 are the date, 10 is
	/// the space and 11–15 the time, which is why several methods test or shift by 11.
	/// </summary>
	public class TimeEdit: System.Windows.Forms.TextBox
	{
		/// <summary>
		/// Raised with DateValue after every digit, Backspace, Up or Down key handled by DoKeys,
		/// even when the key changed nothing.
		/// </summary>
		public event DateChangedDelegate OnTheDateTimeChanged;
		public event EventArgFlagDelegate OnClearStatusChanged;
		public event EventHandler OnEnterDown;
		
		/// <summary>
		/// Two-digit day and month and a four-digit year put the day at 0–1, the month at 3–4 and
		/// the year at 6–9; the caret ranges in DoUpDownDate and the splits on '.' depend on this
		/// layout.
		/// </summary>
		private static string DateFormat = "dd.MM.yyyy";

		/// <summary>
		/// WndProc treats this message as the signal to parse and validate Text, and OnTextChanged
		/// sends it itself.
		/// </summary>
		private const int OCM_COMMAND = 0x2111;
		private const int EM_CHARFROMPOS = 0x00D7;
		
		/// <summary>
		/// Text as last validated, possibly corrected by ProcTime or ProcDate; RestoreLastInput
		/// writes it back to Text.
		/// </summary>
		private string bufferText;
		/// <summary>
		/// Caret index that RestoreLastInput restores; it is used only when greater than zero.
		/// </summary>
		private int bufferIndex;
		/// <summary>
		/// Caret position that ComposeIt and ComposeText reapply after rewriting Text, since
		/// replacing Text moves the caret; DoKeys and the Up/Down handlers keep it updated.
		/// </summary>
		private int SelStart;
		private int SelLendth;
		
		private TimeStruct _TheTime;
		private TimeEditType _TimeEdit;
		/// <summary>
		/// Mode in force before the last TimeType change.
		/// </summary>
		internal TimeEditType _TimeEditTypeBefore;
		
		
		
		protected SpecialStringDateEnum _SpecialStringDate;
		
		/// <summary>
		/// Starts at the current moment, but the constructor's ComposeIt resets its time to 00:00
		/// because both elements start at 0.
		/// </summary>
		private System.DateTime _TheDate=DateTime.Now;
		
		private int _MaxHoursValue=23;
		
		
		public TimeEdit() :base()
		{
			// Hours are bounded 0–23 and minutes 0–59; both elements report value changes to
			// _OnTimeElemenVlaueChanged, so setting either Value redraws the text.
			_TheTime.Hours =new TimeElement();
			_TheTime.Hours.MaxVal=23;
			_TheTime.Hours.MinVal=0;

			_TheTime.Hours.OnTimeElemenVlaueChanged+=new TimeElementValueChanged(_OnTimeElemenVlaueChanged);

			_TheTime.Mins =new TimeElement();
			_TheTime.Mins.MaxVal=59;
			_TheTime.Mins.MinVal=0;

			_TheTime.Mins.OnTimeElemenVlaueChanged+=new TimeElementValueChanged(_OnTimeElemenVlaueChanged);



			bufferText=this.Text;
			bufferIndex=0;

			// Read-only so the box never inserts typed characters itself; every edit goes through
			// DoKeys, which replaces characters of Text in place and keeps the fixed layout.
			this.ReadOnly=true;
			this.BackColor=Color.White;

			ComposeIt();

		}

		/// <summary>
		/// Any element value change re-renders via ComposeIt, which also copies the time into
		/// _TheDate.
		/// </summary>
		private void _OnTimeElemenVlaueChanged(int Value)
		{
			ComposeIt();
		}

		protected override void Dispose(bool disposing)
		{
			// Detaching with a new delegate instance works because delegates compare equal by
			// target and method.
			_TheTime.Hours.OnTimeElemenVlaueChanged-=new TimeElementValueChanged(_OnTimeElemenVlaueChanged) ;
			_TheTime.Mins.OnTimeElemenVlaueChanged-=new TimeElementValueChanged(_OnTimeElemenVlaueChanged);
				
			base.Dispose (disposing);
		}

		
		#region Properties

		[Browsable(true)]
		public TimeEditType TimeType
		{
			get
			{
				return _TimeEdit;
			}
			set
			{
				// Only a real change is recorded; leaving Time mode caps the hour limit at 23,
				// since in the other modes the hour becomes part of a DateTime.
				if(value!=_TimeEdit) 
				{
					this._TimeEditTypeBefore=_TimeEdit;
					_TimeEdit=value;

					if(_TimeEdit!=TimeEditType.Time)
					{
						if (_TheTime.Hours.MaxVal>23)
							_TheTime.Hours.MaxVal=23;
					}

					ComposeIt();
				}
			}
		}

		public SpecialStringDateEnum SpecialStringDate
		{
			get
			{
				// Reports NotUsed in any other mode, whatever value was stored earlier.
				if (TimeType!=TimeEditType.SpecialString )
				{
					return SpecialStringDateEnum.NotUsed;
				}
				else
				{
					return this._SpecialStringDate ;
				}
			}
			set
			{
				 
				// Switching to SpecialString runs ComposeIt, which has no case for that mode and
				// leaves Text alone; WndProc has no case for it either, so the phrase set below is
				// never parsed as a date.
				if (TimeType!=TimeEditType.SpecialString )
				{
					TimeType=TimeEditType.SpecialString;
				}

				_SpecialStringDate =value;

				// Enum values without a case here leave Text unchanged; NULL empties it.
				switch (value)
				{
					case SpecialStringDateEnum.Today :
						Text="Текущая дата";
						break;

					case SpecialStringDateEnum.TodayBegin :
						Text="Начало текущего дня";
						break;

					case SpecialStringDateEnum.DayBefore :
						Text="Предыдущий день";
						break;

					case SpecialStringDateEnum.DayBeforeBegin :
						Text="Начало предыдущего дня";
						break;
				  case SpecialStringDateEnum.NULL :
					  Text="";
					  break;
				}
			}
		}

		[Browsable(true)]
		public int MaxHourValue
		{
			get
			{
				return _TheTime.Hours.MaxVal;
			}
			set
			{
				// Values above 23 are kept only in Time mode, e.g. 48 stays 48 there but becomes
				// 23 in Date mode; in Time mode hours of 24 or more are shown but not copied into
				// _TheDate.
				if(_TheTime.Hours.MaxVal!=value)
				{
					if (value>23 && _TimeEdit!=TimeEditType.Time)
						value=23;

					_TheTime.Hours.MaxVal=value;
				}
			}
		}
		

		[Browsable(true)]
		public DateTime DateValue
		{
			get
			{
				return _TheDate;
			}
			set
			{
				// The elements are set first: each change fires ComposeIt, which rebuilds _TheDate
				// from the old date, so _TheDate is assigned afterwards for the full value to win,
				// and ComposeText then renders without touching it.
				_TheTime.Hours.Value=value.Hour;
				_TheTime.Mins.Value=value.Minute;

				this._TheDate =value;

				ComposeText();
			}
		}

		[Browsable(true)]
		public TimeStruct TimeValue
		{
			get
			{
				return _TheTime;
			}
			set
			{
				// Replaces both element references and re-renders; _TheDate is not updated here.
				_TheTime =value;
				ComposeText();
			}
		}

		[Browsable(true)]
		public int HourCharsLength
		{
			get
			{
				return this._TheTime.Hours.CharsLen;
			}
			set
			{
				// Changes the zero-padding mask, e.g. 3 renders hour 5 as 005; the text is not
				// re-rendered until the next compose.
				_TheTime.Hours.CharsLen=value;
			}
		}
		#endregion


		#region Base routine
		/// <summary>
		/// Renders Text for the current mode and puts the caret back at SelStart, then copies the
		/// element hours and minutes into _TheDate, skipping that when the hour is 24 or more
		/// (possible in Time mode) because DateTime rejects such hours.
		/// </summary>
		private void ComposeIt()
		{
			switch(_TimeEdit)
			{
				case TimeEditType.Time :
					Text=_TheTime.Hours.TheText+":"+_TheTime.Mins.TheText;
					this.SelectionStart=this.SelStart;
				break;

				case TimeEditType.Date :
					Text=_TheDate.ToString(DateFormat);
					this.SelectionStart=this.SelStart;
				break;

				case TimeEditType.DateTime :
					Text=_TheDate.ToString(DateFormat)+" "+_TheTime.Hours.TheText+":"+_TheTime.Mins.TheText;
					this.SelectionStart=this.SelStart;
				break;
			}

			if (_TheTime.Hours.Value<24)
				_TheDate =new DateTime(_TheDate.Year,_TheDate.Month,_TheDate.Day,_TheTime.Hours.Value,_TheTime.Mins.Value,0);
		}
		
		/// <summary>
		/// Same rendering as ComposeIt but leaves _TheDate untouched; used where _TheDate was just
		/// set or must not change.
		/// </summary>
		private void ComposeText()
		{
			switch(_TimeEdit)
			{
				case TimeEditType.Time :
					Text=_TheTime.Hours.TheText+":"+_TheTime.Mins.TheText;
					this.SelectionStart=this.SelStart;
				break;

				case TimeEditType.Date :
					Text=_TheDate.ToString(DateFormat);
					this.SelectionStart=this.SelStart;
				break;

				case TimeEditType.DateTime :
					Text=_TheDate.ToString(DateFormat)+" "+_TheTime.Hours.TheText+":"+_TheTime.Mins.TheText;
					this.SelectionStart=this.SelStart;
				break;
			}
		}



		/// <summary>
		/// Overwrites the character under the caret with the digit and moves past it; on the ':' or
		/// the space it writes the next character instead and moves two places. E.g. "12:30" with
		/// the caret at 2 and key 4 gives "12:40" with the caret at 4. Each Text assignment also
		/// runs ProcTime through OnTextChanged.
		/// </summary>
		private void PerfomTimeNumKey(char cc)
		{
		 	int TmpSelStart =this.SelectionStart;

			string tmp;
			if (Text[this.SelectionStart]!=':' && Text[this.SelectionStart]!=' ')
			{
				tmp= Text.Remove(TmpSelStart,1);
				Text=tmp.Insert(TmpSelStart,Convert.ToString(cc));
				this.SelectionStart =TmpSelStart+1;
			}
			else
			{
				tmp=Text.Remove(TmpSelStart+1,1);
				Text=tmp.Insert(TmpSelStart+1,Convert.ToString(cc));
                this.SelectionStart =TmpSelStart+2;
				
				// Only the separator path parses the hours and minutes here; DateTime mode takes
				// the part after the space.
				if(TimeType!=TimeEditType.DateTime)
				{
					string[] sss=Text.Split(':');
					_TheTime.Hours.Value =Convert.ToInt32(sss[0]);
					_TheTime.Mins.Value =Convert.ToInt32(sss[1]);
				}
				else
				{
					string[] sss=Text.Split(' ')[1].Split(':');
					_TheTime.Hours.Value =Convert.ToInt32(sss[0]);
					_TheTime.Mins.Value =Convert.ToInt32(sss[1]);
				}
			}

			// Replaces _TheDate's time of day with the element values, again only for hours below
			// 24.
			if (_TheTime.Hours.Value<24)
				_TheDate =_TheDate.Subtract(_TheDate.TimeOfDay).AddHours(_TheTime.Hours.Value).AddMinutes(_TheTime.Mins.Value);
			
		}

		/// <summary>
		/// Same overwrite rule as PerfomTimeNumKey, with '.' and the space as separators; ProcDate
		/// runs through OnTextChanged on each Text assignment.
		/// </summary>
		private void PerfomDateNumKey(char cc)
		{
			int TmpSelStart =this.SelectionStart;

			string tmp;
			if (Text[this.SelectionStart]!='.' && Text[this.SelectionStart]!=' ')
			{
				tmp=Text.Remove(TmpSelStart,1);
				Text=tmp.Insert(TmpSelStart,Convert.ToString(cc));
				this.SelectionStart =TmpSelStart+1;
			}
			else
			{
				tmp=Text.Remove(TmpSelStart+1,1);
				Text=tmp.Insert(TmpSelStart+1,Convert.ToString(cc));
				this.SelectionStart =TmpSelStart+2;
				
				// Splitting on '.' and ' ' yields day, month and year first, also in DateTime
				// mode, where a fourth part holds the time.
				string[] sss=Text.Split('.',' ');

				// UnZ turns a zero field into 1, so "00" as a day, month or year still yields a
				// date the constructor accepts, and a day past the month's length is capped at it, as
				// ProcDate caps it: "31.11.2000" gives 30 November.
				int uY=UnZ(Convert.ToInt32(sss[2])), uM=UnZ(Convert.ToInt32(sss[1]));
				_TheDate =new DateTime(uY, uM, System.Math.Min(UnZ(Convert.ToInt32(sss[0])), System.DateTime.DaysInMonth(uY,uM)));
			}

		}


		/// <summary>
		/// Digits are mapped to characters and overwrite text at the caret, Backspace zeroes the
		/// digit before the caret, Left and Right track the caret in SelStart, and Up and Down step
		/// the field under the caret. 'X' marks a key that is not a digit.
		/// </summary>
		public void DoKeys(Keys e)
		{
			Char cc='X';
			switch(e)
			{
				case Keys.D0:
				case Keys.NumPad0:
					cc='0';
					break;

				case Keys.D1:
				case Keys.NumPad1:
					cc='1';
					break;

				case Keys.D2:
				case Keys.NumPad2:
					cc='2';
					break;

				case Keys.D3:
				case Keys.NumPad3:
					cc='3';
					break;

				case Keys.D4:
				case Keys.NumPad4:
					cc='4';
					break;

				case Keys.D5:
				case Keys.NumPad5:
					cc='5';
					break;

				case Keys.D6:
				case Keys.NumPad6:
					cc='6';
					break;

				case Keys.D7:
				case Keys.NumPad7:
					cc='7';
					break;

				case Keys.D8:
				case Keys.NumPad8:
					cc='8';
					break;

				case Keys.D9:
				case Keys.NumPad9:
					cc='9';
					break;
			}

			
			if (cc!='X')
			{
				// A caret at the end has no character to overwrite, so the digit is ignored,
				// though the change event still fires.
				if (this.SelectionStart <Text.Length)
				{
					switch (_TimeEdit)
					{
						case TimeEditType.Time :
							PerfomTimeNumKey(cc);
							break;

						case TimeEditType.Date :
							PerfomDateNumKey(cc);
							break;

						case TimeEditType.DateTime :
							// Positions 0–10 are the date and its trailing space, 11 onward the
							// time.
							if (this.SelectionStart <11)
							{
								PerfomDateNumKey(cc);
							}
							else
							{
								PerfomTimeNumKey(cc);
							}
							break;
					}
				}

				if (OnTheDateTimeChanged != null)
				{
					OnTheDateTimeChanged(this, DateValue );
				}

			}
			switch(e)
			{
				case Keys.Back :
					// Steps SelStart one left, clamped to the text, and one more if that lands on
					// a separator, then writes '0' there. E.g. "12:30" with the caret at 3: index
					// 2 is ':', so index 1 becomes '0', giving "10:30" with the caret at 1.
					this.SelStart=this.SelectionStart;
					this.SelStart--;
					if (this.SelStart>Text.Length)
					{
						this.SelStart=Text.Length;
					}
					else
					{
						if (this.SelStart <0)
						{
							this.SelStart=0;

						}

					}
 
					// An empty Text (the empty special phrase) has no character to test or replace.
					if (Text.Length!=this.SelStart && (Text[this.SelStart] ==':'||Text[this.SelStart] =='.' || Text[this.SelStart]==' '))
						this.SelStart=SelStart-1;

					if (Text.Length!=this.SelStart)
					{
						string tmp=Text.Remove(this.SelStart,1);
						Text=tmp.Insert(this.SelStart,"0");
						this.SelectionStart=this.SelStart;
					}

					if (OnTheDateTimeChanged != null)
					{
						OnTheDateTimeChanged(this, DateValue );
					}
					break;

				case Keys.Right :
					// Only SelStart is tracked here; the caret itself is moved by the TextBox's
					// normal arrow-key handling after ProcessCmdKey.
					this.SelStart++;
					if (this.SelStart>Text.Length)
					{
						this.SelStart=Text.Length;
					}
				
					break;

				case Keys.Left :
					this.SelStart--;
					if (SelStart<0) 
					{
						this.SelStart=0;
					}
					break;


				case Keys.Up :
					if (TimeType==TimeEditType.Date)
					{
						DoUpDownDate(e);
					}
					else 	if (TimeType==TimeEditType.Time)
					{
						DoUpDownTime(e,0);
					}
					else 	if (TimeType==TimeEditType.DateTime)
					{
						if (this.SelectionStart <11)
						{
							DoUpDownDate(e);
						}
						else
						{
							// 11 is where the time starts, so DoUpDownTime measures its hour and
							// minute ranges from there.
							DoUpDownTime(e,11);
						}
					}

					if (OnTheDateTimeChanged != null)
					{
						OnTheDateTimeChanged(this, DateValue );
					}
					break;

				case Keys.Down :
					if (TimeType==TimeEditType.Date)
					{
						DoUpDownDate(e);
					}
					else 	if (TimeType==TimeEditType.Time)
					{
						DoUpDownTime(e,0);
					}
					else 	if (TimeType==TimeEditType.DateTime)
					{
						if (this.SelectionStart <11)
						{
							DoUpDownDate(e);
						}
						else
						{
							DoUpDownTime(e,11);
						}
					}

					if (OnTheDateTimeChanged != null)
					{
						OnTheDateTimeChanged(this, DateValue );
					}
					break;
			}
		}

		/// <summary>
		/// Up raises and Down lowers the hour when the caret is within the first three positions
		/// from WShift, otherwise the minutes once the caret is past the hour width. IncVal and
		/// DecVal wrap (23 Up gives 0, 0 Down gives 23) and raise no change event, so ComposeIt is
		/// called at the end to redraw and sync _TheDate. SelStart is set inside the changed field
		/// so the caret stays there.
		/// </summary>
		private void DoUpDownTime(Keys KeyCode, int WShift)
		{
 			if (this.SelectionStart<=2+WShift)
			{
				if (KeyCode==Keys.Up)
				{
					this.SelStart=1+WShift;
					this.bufferIndex--;
					_TheTime.Hours.IncVal();
				}
				else if(KeyCode==Keys.Down)
				{
					this.SelStart=1+WShift;
					this.bufferIndex++;
					_TheTime.Hours.DecVal();
				}
			}
			else if(this.SelectionStart>_TheTime.Hours.TextLength )
			{
				if (KeyCode==Keys.Up)
				{
					this.SelStart=4+WShift;
					this.bufferIndex--;
					_TheTime.Mins.IncVal();
				}
				else if(KeyCode==Keys.Down)
				{
					this.SelStart=4+WShift;
					this.bufferIndex++;
					_TheTime.Mins.DecVal();
				}
			}	

			this.ComposeIt();
		}

		/// <summary>
		/// Caret 0–2 steps the day, 3–5 the month, 6–10 the year. AddDays carries across months,
		/// while AddMonths and AddYears clamp the day, e.g. 31.01.2001 with Up on the month gives
		/// 28.02.2001. Any other caret position changes nothing but still redraws.
		/// </summary>
		private void DoUpDownDate(Keys KeyCode)
		{
			
			if (this.SelectionStart<=2)
			{
				if (KeyCode==Keys.Up)
				{
					this.SelStart=1;
					this.bufferIndex ++;
					_TheDate=_TheDate.AddDays(1);
				}
				else
				{
					this.SelStart=1;
					this.bufferIndex--;
					_TheDate=_TheDate.AddDays(-1);
				}
			}
			else if (this.SelectionStart>=3 && this.SelectionStart<=5 )
			{
				if (KeyCode==Keys.Up)
				{
					this.SelStart=4;
					this.bufferIndex ++;
					_TheDate=_TheDate.AddMonths(1);
				}
				else
				{
					this.SelStart=4;
					this.bufferIndex--;
					_TheDate=_TheDate.AddMonths(-1);
				}
			}
			else if (this.SelectionStart>=6 && this.SelectionStart<=10 )
			{
				if (KeyCode==Keys.Up)
				{
					this.SelStart=7;
					this.bufferIndex ++;
					_TheDate=_TheDate.AddYears(1);
				}
				else
				{
					this.SelStart=9;
					_TheDate=_TheDate.AddYears(-1);
					this.bufferIndex--;
				}
			}

			this.ComposeIt();
		}
		#endregion



		#region 
		/// <summary>
		/// Every key reaches DoKeys first, then the normal TextBox handling.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			this.DoKeys(keyData);
			return base.ProcessCmdKey (ref msg, keyData);
		}
		#endregion

		// Mono's TextBox sends no reflected command when its text changes (a typed year stayed
		// unread): the change is checked as that command checks it
		protected override void OnTextChanged(EventArgs e)
		{
			// The zero handle and parameters are never read; only the message number matters to
			// WndProc.
			Message m = Message.Create(IntPtr.Zero, OCM_COMMAND, IntPtr.Zero, IntPtr.Zero);
			WndProc(ref m);
			base.OnTextChanged(e);
		}

		protected override void WndProc(ref Message m)
		{
  			// The command is consumed here and not passed to the base. In DateTime mode the text
  			// is split at the space into date and time parts.
  			if (m.Msg==OCM_COMMAND)
			{
				this.bufferText=Text;

				switch (_TimeEdit)
				{
					case TimeEditType.Time :
						this.ProcTime(this.bufferText);
						break;

					case TimeEditType.Date :
						this.ProcDate(this.bufferText);
						break;

					case TimeEditType.DateTime :
						string[] ssp=bufferText.Split(' ');
						this.ProcDate(ssp[0]);
						this.ProcTime(ssp[1]);
						break;
				}
			}
			else
			{
				base.WndProc (ref m);
			}

		}

		/// <summary>
		/// Parses "HH:mm", clamps an hour above MaxVal and minutes above the minute limit, then
		/// loads the result into the elements and _TheDate. E.g. "27:15" with limit 23 becomes
		/// "23:15", and "12:75" becomes "12:59".
		/// </summary>
		private void ProcTime(string TimeString)
		{
			if (TimeString!=null)
			{
				string[] sss=TimeString.Split(':');

				// An hour above the limit is replaced by MaxValString. RestoreLastInput then puts the
				// corrected text back and restores the caret.
				if (Convert.ToInt32(sss[0])>_TheTime.Hours.MaxVal)
				{
					TimeString=TimeString.Remove(0,sss[0].Length);
					TimeString=TimeString.Insert(0,this._TheTime.Hours.MaxValString);

 
					if (this.TimeType==TimeEditType.DateTime)
					{
                        // In DateTime mode the corrected time replaces the part after the space,
                        // and the date part is kept.
                        if (this.bufferText.IndexOf(' ')!=-1)
						{
							this.bufferText=this.bufferText.Split(' ')[0]+" "+TimeString;
						}
						else
						{
							this.bufferText=this.bufferText+" "+TimeString;
						}
					}
					else
					{
						this.bufferText=this.bufferText=TimeString;
					}

					// Assigning Text there re-enters OnTextChanged, so a nested pass validates the
					// corrected text before this one continues.
					this.RestoreLastInput();
				}

				// Tests the minutes from the original split; Remove drops everything after ':' and
				// the limit is appended in its place.
				if (Convert.ToInt32(sss[1])>_TheTime.Mins.MaxVal)
				{
					TimeString=TimeString.Remove(TimeString.IndexOf(':')+1);
					TimeString=TimeString.Insert(TimeString.IndexOf(':')+1,Convert.ToString(_TheTime.Mins.MaxVal));

					if (this.TimeType==TimeEditType.DateTime)
					{
						if (this.bufferText.IndexOf(' ')!=-1)
						{
							this.bufferText=this.bufferText.Split(' ')[0]+" "+TimeString;
						}
						else
						{
							this.bufferText=this.bufferText+" "+TimeString;
						}
					}
					else
					{
						this.bufferText=this.bufferText=TimeString;
					}

					this.RestoreLastInput();

				}

				// Parses the possibly corrected local string; the Hours.Value setter ignores a
				// value above MaxVal.
				string[] bbb=TimeString.Split(':');

				this._TheTime.Hours.Value=Convert.ToInt32(bbb[0]);
				this._TheTime.Mins.Value=Convert.ToInt32(bbb[1]);

				if (_TheTime.Hours.Value<24)
					this._TheDate =new DateTime(this._TheDate.Year,_TheDate.Month,_TheDate.Day,_TheTime.Hours.Value,_TheTime.Mins.Value,0);
			}
		}

		/// <summary>
		/// Clamps each field of "dd.MM.yyyy": day 0 becomes 01 and a day above the month length
		/// becomes that length; month 0 becomes 01 and above 12 becomes 12; year 0 becomes 0001 and
		/// above 9998 becomes 9998. Each correction rewrites Text through RestoreLastInput.
		/// </summary>
		private void ProcDate(string DateString)
		{
			if (DateString!=null)
			{
				string[] sss=DateString.Split('.');

				int year=Convert.ToInt32(sss[2]), 
					yearl =sss[2].Length;

				int month =Convert.ToInt32(sss[1]),
					month1 =sss[1].Length;

				int day = Convert.ToInt32(sss[0]), 
					day1=sss[0].Length;

				// The day limit comes from the month already held in _TheDate, not the typed one;
				// the final step below checks against the typed month.
				int M=System.DateTime.DaysInMonth(this._TheDate.Year,this._TheDate.Month);

				if (day >M || day==0)
				{
					DateString=DateString.Remove(0,day1);
					if (day > M) 
					{
						DateString=DateString.Insert(0,M.ToString());
					}
					else 
				   if (day==0)
					{
						DateString=DateString.Insert(0,"01");
					}

					if (this.TimeType==TimeEditType.DateTime)
					{
						this.bufferText=DateString+" "+this.bufferText.Split(' ')[1];
					}
					else
					{
						this.bufferText=DateString;
					}

					this.RestoreLastInput();
				}


				if (month >12 || month==0)
				{
					DateString=DateString.Remove(day1+1,month1);
					if (month >12) 
					{
						DateString=DateString.Insert(day1+1,"12");
					}
					else 
						if (month==0) 
					{
						DateString=DateString.Insert(day1+1,"01");
					}


					if (this.TimeType==TimeEditType.DateTime)
					{
						this.bufferText=DateString+" "+this.bufferText.Split(' ')[1];
					}
					else
					{
						this.bufferText=DateString;
					}

					this.RestoreLastInput();
				}


				if (year>9998 || year==0)
				{
					// Remove with one argument drops the year and everything after it,
					// day1+month1+2 being where the year starts.
					DateString=DateString.Remove(day1+month1+2);
					if (year>9998)
					{
						DateString=DateString.Insert(day1+month1+2,"9998");
					}
					else if(year==0)
					{
						DateString=DateString.Insert(day1+month1+2,"0001");
					}


					if (this.TimeType==TimeEditType.DateTime)
					{
						this.bufferText=DateString+" "+this.bufferText.Split(' ')[1];
					}
					else
					{
						this.bufferText=DateString;
					}
					this.RestoreLastInput();
				}

				// The text is read again here because RestoreLastInput may have replaced it with a
				// corrected version.
				string[] ppp=Text.Split('.',' ');

				// When the day fits the typed month, the fields build the date directly; otherwise
				// the day is lowered by one and capped at the month's length, e.g. "31.04.2001"
				// gives 30 April 2001.
				if (System.DateTime.DaysInMonth( Convert.ToInt32(ppp[2]),Convert.ToInt32(ppp[1])) >= Convert.ToInt32(ppp[0]))
				{
					this._TheDate =new DateTime(UnZ(Convert.ToInt32(ppp[2])), UnZ(Convert.ToInt32(ppp[1])), UnZ(Convert.ToInt32(ppp[0])));
				}
				else
				{
					 
					int uY=UnZ(Convert.ToInt32(ppp[2]));
					int uM=UnZ(Convert.ToInt32(ppp[1]));
					int uD=UnZ(Convert.ToInt32(ppp[0])-1);
					int const_max=System.DateTime.DaysInMonth(uY,uM);

					uD=System.Math.Min(uD,const_max);
					_TheDate =new DateTime(uY,uM,uD);
				}
			}

		}

		/// <summary>
		/// Maps zero or negative field values to 1, the smallest value DateTime accepts for year,
		/// month and day.
		/// </summary>
		private int UnZ(int val)
		{
			if (val<=0) return 1;
			else return val;
		}



		private void DoIt()
		{
 			// Snapshots Text and the caret index into bufferText and bufferIndex, the pair
 			// RestoreLastInput writes back.
 			this.bufferText=Text;		
            
			Win32Forms.POINT ppp;
			Common.NumEdit.User32.GetCaretPos(out ppp);

			// EM_CHARFROMPOS converts the caret's pixel position into a character index. That
			// index is kept in bufferIndex so RestoreLastInput can restore the caret.
			uint F=(uint)Common.NumEdit.User32.SendMessage(Handle, EM_CHARFROMPOS, IntPtr.Zero, Common.NumEdit.Common.MakeLParam(ppp.x,ppp.y));
			bufferIndex = (int)F;
		}

		private void RestoreLastInput()
		{
			// Setting Text re-enters OnTextChanged and so the validation in WndProc; a zero
			// bufferIndex leaves the caret wherever the Text assignment puts it.
			Text=this.bufferText;
			if (bufferIndex>0) 
			{
				this.SelectionStart=this.bufferIndex;
			}
		}

		/// <summary>
		/// Raises OnClearStatusChanged.
		/// </summary>
		/// <param name="WithPopup">Flag passed to the OnClearStatusChanged subscribers</param>
		public void ChangeClearStatus(bool WithPopup)
		{
			if (this.OnClearStatusChanged !=null)
			{
				this.OnClearStatusChanged(WithPopup);
			}
		}
	}



	/// <summary>
	/// Integer field with a maximum, a minimum and a zero-padded text form, used for the hours and
	/// minutes of TimeEdit.
	/// </summary>
	public class TimeElement 
	{


		#region Constructors
		public TimeElement()
		{

		}

		public TimeElement(int MaxVal)
		{
			// Sets only the maximum field, so TextLength stays 0 until MaxVal or MinVal is
			// assigned through its property.
			_MaxVal=MaxVal;
		}
		#endregion



		#region Properties

		/// <summary>
		/// Длина значения в символах.
		/// </summary>
		int _CharsLen=2;

		/// <summary>
		/// Маска форматирования, определяющая длину.
		/// </summary>
		string _ValueMask="00";

		/// <summary>
		/// Длина в символах
		/// </summary>
		public int CharsLen
		{
			get{return this._CharsLen;}
			set
			{
				_CharsLen=value;
				// A mask of that many zeros, e.g. 2 gives "00", so 7 formats as "07".
				_ValueMask=new string('0',value);
			}
		}

		/// <summary>
		/// Текущее значение, отформатированное по _ValueMask.
		/// </summary>
		public string TheText
		{
			get
			{
				return this._Value.ToString(this._ValueMask);
			}
		}

  
		private int _MaxVal;

		private int _MinVal;

		/// <summary>
		/// Current value of the element
		/// </summary>
		private int _Value;

		/// <summary>
		/// Наибольшая длина в символах из минимального и максимального значений.
		/// </summary>
		private int _Length;

		/// <summary>
		/// Текущее значение.
		/// </summary>
		public int Value
		{
			get
			{
				return _Value;
			}
			set
			{
				// Ignores values above MaxVal and unchanged values, so the event fires only on a
				// real change; MinVal is not checked here, so a negative value is accepted.
				if (value<=_MaxVal && value!=_Value)
				{
					_Value=value;
					if (OnTimeElemenVlaueChanged !=null)
						OnTimeElemenVlaueChanged(value);
				}
			}
		}

		/// <summary>
		/// Минимально возможное значение.
		/// </summary>
		public int MinVal
		{
			get
			{
				return _MinVal;
			}
			set
			{
				_MinVal=value;
				ComputeLength();
			}
		}

		/// <summary>
		/// Минимально возможное значение, отформатированное по _ValueMask.
		/// </summary>
		public string MinValString
		{
			get
			{
				return this._MinVal.ToString(this._ValueMask);
			}
		}

		/// <summary>
		/// Maximum value of the element
		/// </summary>
		public int MaxVal
		{
			get{return _MaxVal;}
			set
			{
				_MaxVal=value;
				ComputeLength();
			}
		}

		/// <summary>
		/// Максимальное значение в строке, с длиной определяемой _ValueMask.
		/// </summary>
		public string MaxValString
		{
			get
			{
				return this._MaxVal.ToString(this._ValueMask);
			}
		}


		/// <summary>
		/// Наибольшая длина в символах из минимального и максимального значений.
		/// </summary>
		public int TextLength
		{
			get
			{
				return this._Length;
			}
		}


		#endregion
		#region Subroutines

		public void IncVal()
		{
			
			// Wraps to MinVal past the maximum; changes _Value directly and raises no event, so
			// the caller must redraw.
			if (this._Value<_MaxVal)
			{
				_Value ++;
			}
			else
			{
				_Value=_MinVal;
			}

		}

		public void DecVal()
		{
			// Wraps to MaxVal below the minimum, also without an event.
			if (_Value>_MinVal)
			{
				_Value--;
			}
			else
			{
				_Value=this._MaxVal;
			}
		}
		#endregion

		private void ComputeLength()
		{
			// Digit count of the wider bound, e.g. 0 and 23 give 2; DoUpDownTime uses it to tell
			// the minutes from the hours.
			int l1=_MaxVal.ToString().Length,
				l2=_MinVal.ToString().Length;

			this._Length=Math.Max(l1,l2);
		}
		public event TimeElementValueChanged OnTimeElemenVlaueChanged ;
	}

	/// <summary>
	/// Часы и минуты поля времени
	/// </summary>
	public struct TimeStruct
	{
		/// <summary>
		/// TimeElement is a class, so copying this struct copies the references, and every copy,
		/// including the one TimeValue returns, shares the same elements.
		/// </summary>
		public TimeElement Hours;
		public TimeElement Mins;
	}
}
