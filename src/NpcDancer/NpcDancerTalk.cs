/*
 * Plays one scripted dialogue among dancers. The source text is split on '$' into lines, each
 * starting with a {speaker} tag and optionally holding a <n> expression code; each distinct tag is
 * bound to a dancer in turn. Update, called each frame by the manager, steps mTrigger from 0 (show
 * the next line) to 1 (wait over 2 s of real time) to 2 (advance), until all lines are shown.
 * NpcDancerTalkTogether shows every line at once and ends after a single wait.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Common;
using Common.ServerConfig;
using UnityEngine;

namespace NpcDancer
{
    class NpcDancerTalk
    {
        private NpcDancer mCurNpcDancer;

        /// <summary>
        /// Stays false when the constructor returns early, so Update does nothing for that talk.
        /// </summary>
        protected bool mIsBeginTalk = false;
        /// <summary>
        /// 0 shows the next line, 1 waits, 2 advances.
        /// </summary>
        protected int mTrigger;
        protected float mTalkStartPoint;

        private int mTalkIndex;

        private CommonHelper.Clocks mTalkClocks;

        protected List<string> mContentList = new List<string>();
        protected List<string> mNpcOrderList = new List<string>();
        protected Dictionary<string, NpcDancer> mNpcDancerList = new Dictionary<string, NpcDancer>();

        /// <summary>
        /// Matches a leading speaker tag such as {A}.
        /// </summary>
        protected string REGEX_ORDER = "^\\{\\S{1,}\\}";
        /// <summary>
        /// Matches an expression code such as &lt;5&gt;.
        /// </summary>
        protected string REGEX_PLIZ = "<\\d{1,}>";

        /// <summary>
        /// NPC相关说话
        /// </summary>
        /// <param name="sourceData">源字符串</param>
        /// <param name="dancerList">Npc列表</param>
        public NpcDancerTalk(string sourceData, List<NpcDancer> dancerList)
        {
            if (string.IsNullOrEmpty(sourceData)) return;
            // Without a '$' separator there are no lines, so the talk never starts.
            if (!sourceData.Contains("$")) return;
            var content = sourceData.Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
            if (content == null) return;
            if (content.Length == 0) return;
            if (dancerList == null) return;
            if (dancerList.Count == 0) return;
            // Clears every dancer's bubble and expression before the new dialogue.
            foreach (var d in dancerList)
            {
                if (d == null) continue;
                d.Talk(""); d.Expression(0);
            }
            var cts = new List<string>(content);
            // Walks backwards, dropping lines without a leading tag and collecting distinct tags.
            // For "${A}hi${B}yo${A}ok" the lines are {A}hi, {B}yo and {A}ok, and the tags are
            // collected as {A} then {B}.
            for (int i = cts.Count - 1; i >= 0; i--)
            {
                var cts_str = cts[i];
                if (!Regex.IsMatch(cts_str, REGEX_ORDER))
                {
                    cts.RemoveAt(i);
                }
                var match = Regex.Match(cts_str, REGEX_ORDER);
                if (match.Success)
                {
                    var orderContent = match.Value;
                    if (!mNpcOrderList.Contains(orderContent)) mNpcOrderList.Add(orderContent);
                }
            }
            mContentList = cts;
            if (dancerList != null && dancerList.Count > 0)
            {
                int seed = 0;
                // A fixed seed gives the first tag the same dancer on every talk with the same
                // number of dancers.
                UnityEngine.Random.InitState(seed);
                int idx = UnityEngine.Random.Range(0, dancerList.Count - 1);
                foreach (var str in mNpcOrderList)
                {
                    NpcDancer npc = dancerList[idx];
                    mNpcDancerList.Add(str, npc);
                    idx++;
                    // Round robin: with 3 dancers and a start of 1, three tags go to dancers 1, 2
                    // and 0.
                    if (idx > dancerList.Count - 1) idx = 0;
                }
            }
            // Start only begins the talk when there are lines, tags and bound dancers.
            Start();
        }

        private void Start()
        {
            if (mContentList.Count == 0) return;
            if (mNpcOrderList.Count == 0) return;
            if (mNpcDancerList.Count == 0) return;
            mIsBeginTalk = true;
        }

        protected virtual void StartTalk()
        {
            if (mTalkIndex >= mContentList.Count)
            {
                mIsBeginTalk = false;
                return;
            }

            var currentContents = mContentList[mTalkIndex];
            var match = Regex.Match(currentContents, REGEX_ORDER);
            if (match.Success)
            {
                // Every kept line's tag was collected in the constructor, so the lookup finds a
                // dancer.
                NpcDancer npc = mNpcDancerList[match.Value];
                if (npc == null) return;
                // Only the previous speaker's bubble is cleared, so one line shows at a time.
                if (mCurNpcDancer != null) { mCurNpcDancer.Talk(""); mCurNpcDancer.Expression(0); }
                currentContents = Regex.Replace(currentContents, REGEX_ORDER, "");

                // The first code sets the expression and every code is removed from the text;
                // "<5>hello" shows expression 5 with "hello".
                var plixArr = Regex.Match(currentContents, REGEX_PLIZ);
                if (plixArr.Success)
                {
                    var pliz = Regex.Replace(plixArr.Value, @"(<|>)", "");
                    currentContents = Regex.Replace(currentContents, REGEX_PLIZ, "");
                    npc.Expression(Int32.Parse(pliz));
                }

                npc.Talk(currentContents);
                mCurNpcDancer = npc;

                // Starts the wait, measured in real time rather than game time.
                mTrigger = 1; mTalkStartPoint = Time.realtimeSinceStartup;
            }
        }

        protected virtual void EndTalk()
        {
            // Moves to the next line; past the last one, the talk ends.
            mTalkIndex++;
            if (mTalkIndex >= mContentList.Count)
            {
                mIsBeginTalk = false;
            }
            mTrigger = 0;
        }

        public void Update()
        {
            if (!mIsBeginTalk) return;
            if (mTrigger == 0)
            {
                StartTalk();
            }
            else if (mTrigger == 1)
            {
                // A line stays up for just over 2 s before mTrigger moves to 2.
                if (Time.realtimeSinceStartup - mTalkStartPoint > 2)
                {
                    mTrigger = 2;
                }
            }
            else if (mTrigger == 2)
            {
                EndTalk();
            }
        }

        public bool BeginTalk
        {
            get { return mIsBeginTalk; }
        }
    }

    class NpcDancerTalkTogether : NpcDancerTalk
    {
        public NpcDancerTalkTogether(string sourceData, List<NpcDancer> dancerList)
            : base(sourceData, dancerList)
        {

        }

        /// <summary>
        /// Shows every line together; when a tag occurs on several lines, that dancer's later line
        /// replaces the earlier one.
        /// </summary>
        protected override void StartTalk()
        {
            if (mContentList.Count == 0)
            {
                mIsBeginTalk = false;
                return;
            }
            foreach (var originContent in mContentList)
            {
                var currentContents = originContent;
                var match = Regex.Match(currentContents, REGEX_ORDER);
                if (match.Success)
                {
                    var npc = mNpcDancerList[match.Value];
                    if (npc == null) return;
                    npc.Talk(""); npc.Expression(0);
                    currentContents = Regex.Replace(currentContents, REGEX_ORDER, "");

                    var plixArr = Regex.Match(currentContents, REGEX_PLIZ);
                    if (plixArr.Success)
                    {
                        var pliz = Regex.Replace(plixArr.Value, @"(<|>)", "");
                        currentContents = Regex.Replace(currentContents, REGEX_PLIZ, "");
                        npc.Expression(Int32.Parse(pliz));
                    }

                    npc.Talk(currentContents);
                }
            }
            // One shared wait follows, after which EndTalk stops the talk.
            mTrigger = 1; mTalkStartPoint = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Ends after the single display instead of advancing an index.
        /// </summary>
        protected override void EndTalk()
        {
            mIsBeginTalk = false;
        }
    }
}
