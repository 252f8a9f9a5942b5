/*
 * Builds a runtime DialogueSequence from designer-written dialogue entries. For each entry it
 * looks up the speaking character in the Database, localizes the text term through I2 Localization
 * and applies optional word replacements. It then emits the whole text as one Dialogue, or splits
 * it into one Dialogue per sentence. When rich text is on, tag elements are parsed once from the
 * full localized text. For split sentences, those elements are shifted so their positions line up
 * with each sentence.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using WelbeVel.UI;
using I2.Loc;

[Serializable]
[CreateAssetMenu(fileName = "DialogueText", menuName = "Warships/DialogueText", order = 1)]
public class DialogueData : ScriptableObject
{
    public DialogueInfo[] Dialogues;
    /// <summary>
    /// Entries are processed in array order and every Dialogue produced is appended, so a split
    /// entry adds several consecutive lines. When wordReplace is null, the text is left unchanged.
    /// </summary>
    public DialogueSequence ToDialogueSequence(WordReplace[] wordReplace = null)
    {
        var dialogueSequence = new DialogueSequence();

        List<Dialogue> dialogues = new List<Dialogue>();
        for (int i = 0; i < Dialogues.Length; i++)
        {
            var character = Database.Instance.GetDialogueCharacter(Dialogues[i].Character); 

            string text = ScriptLocalization.Get(Dialogues[i].Text);
            string localizedText = WordsReplace(text, wordReplace);

            Dialogue dialogue = null;
            // Parsed from the whole localized text before any splitting; split sentences reuse
            // this list with an offset rather than parsing again.
            var richTextElements = Dialogues[i].RichText ? new RichTextReader(localizedText).GetElements() : null;
            if (Dialogues[i].SentenceSplit)
            {
                int offset = 0;
                // A sentence ends either at a full-width 。？！ or at . ! ? followed by whitespace or
                // the end of the string, starting at a non-space character. For "Hello there. How
                // are you?" this yields "Hello there." and "How are you?".
                var regex = new Regex(@"(.*?[。？！])|(\S.+?[.!?])(?=\s+|$)");
                // Matching runs on the localized text before word replacement; each match gets its
                // replacements separately below.
                var matches = regex.Matches(text);
                int matchCount = matches.Count;
                if (matchCount > 0)
                {
                    foreach (Match match in matches)
                    {
                        if(match.Value == string.Empty){continue;}
                        dialogue = new Dialogue();
                        // Like the no-match branch below, name and sprite are set only when the
                        // character was found.
                        if(character != null){
                            dialogue.Name = character.Name;
                            dialogue.Sprite = character.Sprite;
                        }

                        dialogue.Text = WordsReplace(match.Value, wordReplace);

                        // Sentences without full-width punctuation keep rich-text data: elements
                        // are shifted back by the characters consumed so far, and NoRichText holds
                        // the sentence with its tags stripped. Sentences with full-width
                        // punctuation instead have their tags removed from Text and get no element
                        // list.
                        if (!Regex.IsMatch(dialogue.Text, "(.*?[。？！])"))
                        {
                            if (Dialogues[i].RichText)
                            {
                                dialogue.RichTextElement = RichTextReader.ElementsOffset(-offset, richTextElements);
                                dialogue.NoRichText = Regex.Replace(dialogue.Text, "<.*?>", string.Empty);
                            }
                            // Inside this branch the test is false, so offset grows by the
                            // sentence length plus one for the separating space. After "Hello
                            // there." (12 characters) offset becomes 13, the start index of the
                            // next sentence.
                            offset += Regex.IsMatch(dialogue.Text, "(.*?[。？！])") ? dialogue.Text.Length : dialogue.Text.Length+1;
                        }
                        else
                        {
                            dialogue.Text = Regex.Replace(dialogue.Text, "<.*?>", string.Empty);
                        }
                        dialogues.Add(dialogue);
                    }
                }
                else
                {
                    // No sentence boundary was found, so the whole entry becomes a single
                    // Dialogue, as when splitting is off.
                    dialogue = new Dialogue();
                    if(character != null){
                    dialogue.Name = character.Name;
                    dialogue.Sprite = character.Sprite;
                    }
                    dialogue.Text = localizedText;

                    if (Dialogues[i].RichText)
                    {
                        dialogue.RichTextElement = richTextElements;
                        dialogue.NoRichText = Regex.Replace(text, "<.*?>", string.Empty);
                    }
                    dialogues.Add(dialogue);
                }
            }
            else
            {
                dialogue = new Dialogue();
                if (character != null)
                {
                    dialogue.Name     = character.Name;
                    dialogue.Sprite   = character.Sprite;
                }
                dialogue.Text     = localizedText;

                if (Dialogues[i].RichText)
                {
                    dialogue.RichTextElement = richTextElements;
                    dialogue.NoRichText = Regex.Replace(text, "<.*?>", string.Empty);
                }
                dialogues.Add(dialogue);
            }
        }

        dialogueSequence.Dialogues = dialogues.ToArray();
        return dialogueSequence;
    }

    /// <summary>
    /// Applies each pair in array order with ordinal String.Replace, so later pairs see the output
    /// of earlier ones: pairs a→b then b→c turn "a" into "c". A null or empty OldValue makes
    /// String.Replace throw.
    /// </summary>
    protected string WordsReplace(string text, WordReplace[] wordReplace)
    {
        if (wordReplace != null)
        {
            foreach (var replace in wordReplace)
            {
                text = text.Replace(replace.OldValue, replace.NewValue);
            }
        }
        return text;
    }

    [Serializable]
    public class DialogueInfo
    {
        [DialogueId]
        public string Character;
        /// <summary>
        /// Both flags default to true for new entries.
        /// </summary>
        public bool SentenceSplit = true;
        public bool RichText = true;

        [TermsPopup]
        public string Text;
    }

    [Serializable]
    public struct WordReplace
    {
        public string OldValue;
        public string NewValue;
    }
}
