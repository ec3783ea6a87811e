using System.Collections.Generic;
using UnityEngine;

// The special lines of a dialog file (the plain ones are read by ParseDialog: "Name: text", more text, an empty line ends the entry):
//   [Event a, b] [Camera name delay 1 duration 2 offset 0 target name] [Sprite Name: a>b+mirror] [Voice Name: voice=1]
//   [Pause 1] [Continue manual|auto|none] [0, 1]
//                     event options (ParseEvent): before the entry's text at its start, after its text at its end
//   > 2               the entry goes on 2 entries on (default 1)
//   > 1: Yes.         an answer: the dialog goes on 1 entry on; "> 3 2: ..." gives the answer the type bits that 'ignore' hides
//   \text             a line of text as it is (it may hold a colon or begin with a sign); a lone \ is an empty line
public sealed partial class DialogManager {

    private static bool ParseSpecial(string line, ref string newName, ref string newText, ref bool newLine, ref int offset, List<ChoiceEntry> choices, ref DialogContinueType continueType, ref EventOptions eventOptions, ref EventOptions eventEnd, string dialogPath, string objectName, uint lineNumber) {
        line = line.Trim();
        if(line == "") {
            return false;
        }

        switch(line[0]) {
            case '[':
                if(line[line.Length - 1] != ']') {
                    Debug.LogError($"Klammer in Dialog {dialogPath} auf {objectName} nicht geschlossen (Zeile {lineNumber})");
                    return true;
                }
                string inner = line.Substring(1, line.Length - 2).Trim();
                if(newText == "") {
                    ParseEvent(inner, ref continueType, ref eventOptions, dialogPath, objectName, lineNumber);
                } else {
                    ParseEvent(inner, ref continueType, ref eventEnd, dialogPath, objectName, lineNumber);
                }
                return true;
            case '>':
                string[] twoParts = line.Substring(1).Split(new char[]{':'}, 2);
                string[] numbers = twoParts[0].Split(new char[]{' '}, System.StringSplitOptions.RemoveEmptyEntries);
                if(numbers.Length == 0 || !int.TryParse(numbers[0], out int choiceOffset)) {
                    Debug.LogError($"Offset in Dialog {dialogPath} auf {objectName} fehlt (Zeile {lineNumber})");
                    return true;
                }
                if(twoParts.Length < 2) {
                    offset = choiceOffset;
                    return true;
                }
                byte type = 0;
                if(numbers.Length > 1 && !byte.TryParse(numbers[1], out type)) {
                    Debug.LogError($"Antwort-Typ '{numbers[1]}' in Dialog {dialogPath} auf {objectName} ist keine Zahl (Zeile {lineNumber})");
                }
                choices.Add(new ChoiceEntry(choiceOffset, twoParts[1].Trim(), type));
                return true;
            case '\\':
                newText += line.Substring(1) + "\n";
                newLine = true;
                return true;
        }
        return false;
    }
}
