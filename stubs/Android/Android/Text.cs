// Stand-in for Android.Text, Android.Text.Style and Android.Text.Method (Mono.Android): spanned
// text whose clickable spans the device can tap; HTML reduced to text with its links.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Text.Style;
using Android.Views;

namespace Android.Text
{
    [Flags]
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
    }

    public partial interface ISpanned : Java.Lang.ICharSequence
    {
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
    }

    public partial interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    /// <summary>Text with spans (links, colours, sizes).</summary>
    public partial class SpannableString : Java.Lang.Object, ISpannable
    {
        internal readonly string text;
        internal readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public SpannableString(string source) { text = source ?? string.Empty; }
        public SpannableString(Java.Lang.ICharSequence source)
        {
            text = source?.ToString() ?? string.Empty;
            if (source is SpannableString s) spans.AddRange(s.spans);
        }

        public int Length() => text.Length;
        public override string ToString() => text;
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // An out-of-range span throws IndexOutOfRangeException here, where Android throws
            // IndexOutOfBoundsException.
            if (start < 0 || end > text.Length || start > end) throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
            RemoveSpan(what);
            spans.Add((what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) => spans.RemoveAll(s => s.What == what);
        public int GetSpanStart(Java.Lang.Object tag) => spans.Where(s => s.What == tag).Select(s => s.Start).DefaultIfEmpty(-1).First();
        public int GetSpanEnd(Java.Lang.Object tag) => spans.Where(s => s.What == tag).Select(s => s.End).DefaultIfEmpty(-1).First();
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => spans.Where(s => s.What == tag).Select(s => s.Flags).FirstOrDefault();

        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) =>
            spans.Where(s => s.Start < end && s.End > start && (type == null || type.Type.IsInstanceOfType(s.What))).Select(s => s.What).ToArray();
    }

    public partial class SpannableStringBuilder : SpannableString
    {
        public SpannableStringBuilder(Java.Lang.ICharSequence text) : base(text) { }
    }

    public static partial class Html
    {
        /// <summary>The text of an HTML fragment, with each &lt;a href&gt; kept as a URLSpan.</summary>
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            source = source ?? string.Empty;
            var links = new List<(string Url, int Start, int End)>();
            var sb = new System.Text.StringBuilder();
            int pos = 0;
            // Only <a href> becomes a span here; other tags such as <b> are dropped with no span,
            // where Android's parser turns them into style spans. Each <br> and </p> gives a
            // single newline.
            foreach (Match m in Regex.Matches(source, @"<a\s[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a>|<br\s*/?>|</p>|<[^>]+>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                sb.Append(WebUtility.HtmlDecode(source.Substring(pos, m.Index - pos)));
                if (m.Groups[1].Success)
                {
                    int start = sb.Length;
                    sb.Append(WebUtility.HtmlDecode(Regex.Replace(m.Groups[2].Value, "<[^>]+>", string.Empty)));
                    links.Add((m.Groups[1].Value, start, sb.Length));
                }
                else if (m.Value.StartsWith("<br", StringComparison.OrdinalIgnoreCase) || m.Value.Equals("</p>", StringComparison.OrdinalIgnoreCase))
                    sb.Append('\n');
                pos = m.Index + m.Length;
            }
            sb.Append(WebUtility.HtmlDecode(source.Substring(pos)));
            var result = new SpannableString(sb.ToString().TrimEnd('\n'));
            foreach (var l in links)
                if (l.End <= result.Length()) result.SetSpan(new URLSpan(l.Url), l.Start, l.End, SpanTypes.ExclusiveExclusive);
            return result;
        }
    }

    public static partial class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
    }

    public partial class TextPaint : Android.Graphics.Paint
    {
        public bool UnderlineText { get; set; }
    }

    /// <summary>What a TextChanged handler receives.</summary>
    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text) { Text = text; }
        public IEnumerable<char> Text { get; }
    }
}

namespace Android.Text.Style
{
    public abstract partial class CharacterStyle : Java.Lang.Object
    {
        public virtual void UpdateDrawState(TextPaint tp) { }
    }

    /// <summary>A span the user can tap (the device's "tap" on the text view runs OnClick).</summary>
    public abstract partial class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
        /// <summary>
        /// Only the underline is set here; Android's ClickableSpan also paints the text in the
        /// paint's link colour.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds) => ds.UnderlineText = true;
    }

    public partial class URLSpan : ClickableSpan
    {
        public URLSpan(string url) { URL = url; }
        public string URL { get; }

        /// <summary>Opening a link is an intent for another app.</summary>
        public override void OnClick(View widget) => widget.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(URL)));
    }

    public partial class ForegroundColorSpan : CharacterStyle
    {
        /// <summary>
        /// The colour is dropped here, unlike Android, whose span keeps it and draws the text in
        /// it.
        /// </summary>
        public ForegroundColorSpan(Android.Graphics.Color color) { }
    }

    public partial class RelativeSizeSpan : CharacterStyle
    {
        /// <summary>
        /// The proportion is dropped here, unlike Android, which keeps it and scales the text size
        /// by it.
        /// </summary>
        public RelativeSizeSpan(float proportion) { }
    }
}

namespace Android.Text.Method
{
    public partial interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    public partial interface ITransformationMethod : Android.Runtime.IJavaObject
    {
    }

    /// <summary>Lets the user tap the clickable spans of a text view.</summary>
    public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    /// <summary>Shows a text view's text as dots.</summary>
    public partial class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}
