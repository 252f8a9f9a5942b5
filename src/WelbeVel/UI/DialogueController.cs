/*
 * Defines the data a dialogue shows: a sequence of lines, each with a speaker name, text,
 * portrait, parsed rich-text elements, and a tag-free copy of the text that defaults to empty.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using Random = UnityEngine.Random;
using System;

namespace WelbeVel.UI
{
    [System.Serializable]
    public class DialogueSequence
    {
        public Dialogue[] Dialogues;
    }

    [System.Serializable]
    public class Dialogue
    {
        public string Name;
        [Space(5)][Multiline(3)]
        public string Text;
        public Sprite Sprite;

        public List<RichTextReader.Element> RichTextElement;
        public string NoRichText = string.Empty;
    }
}
