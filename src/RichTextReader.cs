/*
 * Scans a string for tags written as <name> or <name=value> and their closing </name>, and records
 * the character positions of each tag so callers can tell which formatted span covers an index.
 * GetElements is a single-pass state machine. None waits for '<', AddName collects the name, and
 * AddValue collects everything after '='. Each finished tag either opens a new Element or closes
 * the latest open one with the same name. Elements that are never closed are dropped before the
 * list is returned, and ElementsOffset copies a list with every index shifted.
 */
using UnityEngine;
using System.Collections.Generic;
using WelbeVel.Tools;

public class RichTextReader
{
    [System.Serializable]
    public class TextInfo : CloneBaseObject
    {
        public string Name = string.Empty;

        public string Value = string.Empty;

        public int StartIndex;

        public int EndIndex;

        /// <summary>
        /// The distance from '&lt;' to '&gt;'; for "&lt;b&gt;" at 0 the indices are 0 and 2, so
        /// Lengte is 2 and the tag spans 3 characters.
        /// </summary>
        public int Lengte
        {
            get { return EndIndex - StartIndex; }
        }

        /// <summary>
        /// Check if a value is int the range of StartIndex and EndIndex
        /// </summary>
        /// <param name="value">Value to check</param>
        /// <returns>True if is in range otherwise False</returns>
        public bool InRange(int value)
        {
            // Both bounds are inclusive, so for "<b>" at 0 the values 0, 1 and 2 are all in range.
            return value <= EndIndex && value >=  StartIndex;
        }
    }

    [System.Serializable]
    public class Element : CloneBaseObject
    {
        public TextInfo Start;

        public TextInfo End;

        public string StartElementName
        {
            get
            {
                // Spaces were skipped while parsing, so "<color = red>" is rebuilt as
                // "<color=red>".
                string value = Start.Value != string.Empty ? "=" + Start.Value : string.Empty;
                return "<" + Start.Name + value + ">";
            }
        }

        public string EndElementName
        {
            get
            {
                // The closing tag is built from the opening tag's name, so its case follows the
                // opening tag even when the source closing tag was written differently.
                return "</" + Start.Name + ">";
            }
        }

        public bool InRange(int value)
        {
            // The element covers everything from the opening '<' to the closing '>', with both
            // ends inclusive.
            return value <= End.EndIndex && value >= Start.StartIndex;
        }
    }

    protected enum State
    {
        None,
        AddName,
        AddValue
    }

    protected State _currentState = State.None;
    /// <summary>
    /// Created lazily by Reset, which GetElements calls before using the list.
    /// </summary>
    protected List<Element> elements;

    protected TextInfo _currentTextInfo;

    /// <summary>
    /// Check if found end
    /// </summary>
    protected bool _isEnd;

    /// <summary>
    /// Wait till element is closed
    /// </summary>
    protected bool _waitForClose;
    protected string _text = string.Empty;
    public string Text
    {
        get
        {
            return _text;
        }

        set
        {
            _text = value;
        }
    }

    public RichTextReader() { }

    public RichTextReader(string text)
    {
        _text = text;
    }

    protected void AddStartElementToList()
    {
        // The TextInfo object itself is stored and then replaced by a new one, so the Reset that
        // follows clears the new object instead of the recorded tag.
        Element newElement = new Element();
        newElement.Start = _currentTextInfo;
        elements.Add(newElement);
        _currentTextInfo = new TextInfo();
    }

    protected void AddEndElementToList()
    {
        // Pairs with the latest unclosed opening tag of the same name, ignoring case. A closing
        // tag with no match is dropped.
        var startElement = elements.FindLast(a => a.Start.Name.ToLower() == _currentTextInfo.Name.ToLower() && a.End == null);
        if (startElement != null)
        {
            startElement.End = _currentTextInfo;
        }
        // Replaced whether or not a match was found, for the same reason as in
        // AddStartElementToList.
        _currentTextInfo = new TextInfo();
    }

    protected void AddElementToList()
    {
        if (_isEnd)
        {
            AddEndElementToList();
        }
        else
        {
            AddStartElementToList();
        }

        Reset();
    }

    protected void Reset()
    {
        if (elements == null)
        {
            elements = new List<Element>();
        }

        if (_currentTextInfo == null)
        {
            _currentTextInfo = new TextInfo();
        }
        _currentTextInfo.Name = string.Empty;
        _currentTextInfo.Value = string.Empty;
        _currentTextInfo.StartIndex = 0;
        _currentTextInfo.EndIndex = 0;

        _isEnd = false;
        _waitForClose = false;
        _currentState = State.None;
    }

    public List<Element> GetElements()
    {
        // Clears state left over from an earlier scan. The same list object is cleared and
        // refilled, so a list returned by an earlier call is emptied too.
        Reset();
        elements.Clear();

        for (int i = 0; i < _text.Length; i++)
        {
            var ch = _text[i];
            switch (_currentState)
            {
                case State.None:
                    {
                        if (ch == '<')
                        {
                            // StartIndex marks the position of the '<'.
                            _currentTextInfo.StartIndex = i;
                            _currentState = State.AddName;
                        }
                        break;
                    }
                case State.AddName:
                    {
                        if (ch == '<')
                        {
                            // A second '<' abandons the tag in progress without starting a new
                            // one, so "<<b>" yields no element.
                            Reset();
                        }
                        else if (ch == '/')
                        {
                            // A '/' anywhere in the name marks a closing tag and is not added to
                            // the name.
                            _isEnd = true;
                        }
                        else if (ch == '=')
                        {
                            _currentState = State.AddValue;
                        }
                        else if (ch == '>')
                        {
                            // _waitForClose becomes true only after a name character, so "<>" and
                            // "< >" are discarded and never recorded.
                            if (_waitForClose)
                            {
                                _currentTextInfo.EndIndex = i;
                                AddElementToList();
                            }
                            else
                            {
                                Reset();
                            }
                        }
                        else if (ch != ' ')
                        {
                            _currentTextInfo.Name += ch;
                            _waitForClose = true;
                        }
                        break;
                    }
                case State.AddValue:
                    {
                        // Here only '>' ends the tag; '<', '/' and '=' are taken as ordinary value
                        // characters.
                        if (ch == '>')
                        {
                            _currentTextInfo.EndIndex = i;
                            AddElementToList();
                        }
                        else if (ch != ' ')
                        {
                            _currentTextInfo.Value += ch;
                        }
                        break;
                    }
            }
        }

        //  Remove all unused Elements
        elements.RemoveAll(a => a.End == null);

        return elements;
    }

    public static List<Element> ElementsOffset(int offset, List<Element> listElements)
    {
        // The new list starts with the caller's references, and each slot is replaced by a clone
        // before its indices move. Every element needs a non-null End, which elements from
        // GetElements always have. With offset 5, a start tag at 0..2 becomes 5..7.
        var _elements = new List<Element>(listElements);
        for (int i = 0; i < _elements.Count; i++)
        {
            _elements[i] = (Element)listElements[i].Clone();
            _elements[i].Start.EndIndex += offset;
            _elements[i].Start.StartIndex += offset;

            _elements[i].End.EndIndex += offset;
            _elements[i].End.StartIndex += offset;
        }
        return _elements;
    }
}
