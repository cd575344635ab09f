/*
 * A lazily created singleton that turns countdown values into text or sprite updates on
 * FloatCountdownPanel. Each setter first opens or reuses the panel through
 * FloatCountdownPanel.Open and returns quietly if that gives null. SetTime chooses what to show
 * from the remaining seconds. The format-based overloads print any value in range and close the
 * panel once the number leaves that range. SetStartCountdown instead picks a numbered sprite for
 * the panel's scale animation.
 */
using UnityEngine;

namespace FloatCountdown
{
	public class FloatCountdown
	{
		/// <summary>
		/// SetTime overwrites this with its own argument before reading it, so a value set by
		/// OpenLongerCD lasts only until the next SetTime call.
		/// </summary>
		private bool mIsLongerCd;

		public FloatCountdown()
		{
		}

        public  void OpenLongerCD(bool value = true)
        {
            mIsLongerCd = value;
        }

        public void SetValue(string value)
        {
            FloatCountdownPanel info = FloatCountdownPanel.Open();
            if (info == null)
            {
                return;
            }
            info.SetCountdownStr(value);
        }

        public void SetTime(uint time, bool isLongerCd = false)
        {
            // Values above 60 return before the panel is opened.
            if (time > 60)
            {
                return;
            }

            FloatCountdownPanel info = FloatCountdownPanel.Open();
            if (info == null)
            {
                return;
            }
            mIsLongerCd = isLongerCd;

            // Only 60, 30 and 11 (in longer mode) and 1 to 10 change the text, and 0 closes the
            // panel. Any other value, such as 45, leaves the panel open with its previous text.
            switch (time)
            {
                case 60:
                    if (mIsLongerCd)
                    {
                        info.SetCountdownStr(Locale.TextManager.GetText_S(Locale.TextDef.countdown_60));
                    }
                    break;
                case 30:
                    if (mIsLongerCd)
                    {
                        info.SetCountdownStr(Locale.TextManager.GetText_S(Locale.TextDef.countdown_30));
                    }
                    break;
                case 11:
                    if (mIsLongerCd)
                    {
                        info.SetCountdownStr(Locale.TextManager.GetText_S(Locale.TextDef.countdown_11));
                    }
                    break;
                case 0:
                    FloatCountdownPanel.Close();
                    info = null;
                    break;
                default:
                    if (time > 0 && time <= 10)
                    {
                        // Example: 7 is shown as "<7>".
                        info.SetCountdownStr(string.Format("<{0}>", time));
                    }
                    break;
            }
        }

        public void SetTime(string format,uint time, bool isBottom = true)
        {
            FloatCountdownPanel info = FloatCountdownPanel.Open();
            if (info == null)
            {
                return;
            }

            // Only 1 to 10 are shown; 0 or anything above 10 closes the panel that was just
            // opened.
            if (time <= 0 || time > 10)
            {
                FloatCountdownPanel.Close();
                info = null;
                return;
            }

            if(isBottom)
            {
                // Example: format "{0}s" with time 3 yields "3s" on the bottom label.
                info.SetCountdownStrBottom(string.Format(format, time));
            }
            else
            {
                info.SetCountdownStr(string.Format(format, time));
            }
        }


        public void SetTimeNoLimit(string format, uint time, bool isBottom = true)
        {
            FloatCountdownPanel info = FloatCountdownPanel.Open();
            if (info == null)
            {
                return;
            }

            // Unlike the format overload of SetTime, any positive value is displayed; only 0
            // closes the panel.
            if (time <= 0)
            {
                FloatCountdownPanel.Close();
                info = null;
                return;
            }

            if (isBottom)
            {
                info.SetCountdownStrBottom(string.Format(format, time));
            }
            else
            {
                info.SetCountdownStr(string.Format(format, time));
            }
        }

        public void SetStartCountdown(byte time)
        {
            FloatCountdownPanel info = FloatCountdownPanel.Open();
            if (info == null)
            {
                return;
            }

            // Example: 3 selects the sprite "CountDown_3".
            string pic = "CountDown_" + time;

            info.StartCountdown(pic);
        }

        private static FloatCountdown mInstance;
        public static FloatCountdown Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new FloatCountdown();
                }
                return mInstance;
            }
        }
	}
}
