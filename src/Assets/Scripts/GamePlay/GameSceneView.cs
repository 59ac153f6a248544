/*
 * The scene behind the dialogue: the place's background, the characters standing in it, which of
 * them speaks, their faces and the screen filter of the plan. New characters are gathered after
 * StartAdding and shown by Anim_ApplyNewSceneView, which returns how long its change takes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Collects the scene's characters and view settings as plain state, and shows them only when
/// Anim_ApplyNewSceneView runs.
/// </summary>
public class GameSceneView : MonoBehaviour
{
    public static GameSceneView instance;
    public Image imgBackground;
    public Text txtCharacters;
    public Text txtFilter;

    public class Character
    {
        public string name;
        public int npc_id;
        public Sprite sprite;
        public string animation;
        /// <summary>
        /// These flags are set by name through SetZoomInCharacter and SetHideCharacter. Only hidden
        /// changes what is shown.
        /// </summary>
        public bool hidden, zoomed;
    }

    /// <summary>
    /// Characters are kept in the order they were added, and that order is kept in the shown list.
    /// </summary>
    public readonly List<Character> characters = new List<Character>();
    public string focusName = string.Empty;
    public string face = string.Empty;
    public string filter = string.Empty;
    /// <summary>
    /// Clears the shown names on the next apply. It is reset only by StartAdding.
    /// </summary>
    bool forceNoCharacters;

    void Awake()
    {
        instance = this;
        // The view hides itself as soon as it wakes. It is shown through EnableDisable(true).
        EnableDisable(false);
    }

    public void EnableDisable(bool value)
    {
        gameObject.SetActive(value);
    }

    public void CustomInit()
    {
        // Removes every character and the background, then resets the per-view state through
        // StartAdding.
        characters.Clear();
        imgBackground.sprite = null;
        StartAdding();
    }

    /// <summary>
    /// Resets the filter, focus and forced emptiness but keeps the characters and face. Characters
    /// leave only through SetNumberOfCharacters, RemoveAnimationObjects, CleanForEndOfChapter or
    /// CustomInit.
    /// </summary>
    public void StartAdding()
    {
        filter = string.Empty;
        focusName = string.Empty;
        forceNoCharacters = false;
    }

    public void SetBackground(Sprite sprite)
    {
        imgBackground.sprite = sprite;
    }

    public void SetNumberOfCharacters(int count)
    {
        // Trims from the end. With five characters and a count of 3, indices 3 and 4 are removed.
        // A count at or above the current number changes nothing.
        if (characters.Count > count) characters.RemoveRange(count, characters.Count - count);
    }

    public void AddCharacterImage(string name, int npcId, Sprite sprite)
    {
        // Names are not checked for duplicates, and Find matches only the first character with a
        // given name.
        characters.Add(new Character { name = name, npc_id = npcId, sprite = sprite });
    }

    public void AddCharacterAnimation(string name, int npcId, string animation)
    {
        characters.Add(new Character { name = name, npc_id = npcId, animation = animation });
    }

    Character Find(string name)
    {
        return characters.Find(c => c.name == name);
    }

    public void SetFocusOn(string name) { focusName = name; }
    /// <summary>
    /// An unknown name is ignored.
    /// </summary>
    public void SetZoomInCharacter(string name) { var c = Find(name); if (c != null) c.zoomed = true; }
    public void SetHideCharacter(string name) { var c = Find(name); if (c != null) c.hidden = true; }
    public void SetFace(string value) { face = value; }
    public void ForceNoCharacters() { forceNoCharacters = true; }
    public void StopSpeakAnimation() { }
    /// <summary>
    /// Only characters added through AddCharacterAnimation are removed. Characters added with
    /// images stay.
    /// </summary>
    public void RemoveAnimationObjects() { characters.RemoveAll(c => c.animation != null); }

    public void SetFilter_Black() { filter = "black"; }
    public void SetFilter_Grayscale() { filter = "black-and-white"; }
    public void SetFilter_Blood() { filter = "blood"; }
    public void SetFilter_Flashback() { filter = "flashback"; }
    public void SetFilter_Blur() { filter = "blur"; }
    public void SetFilter_Trauma() { filter = "trauma"; }
    public void SetFilter_Drunk() { filter = "drunk"; }
    public void SetFilter_Thought() { filter = "thoughts"; }

    /// <summary>
    /// The background, focus and face are kept. Only the characters and the filter are cleared.
    /// </summary>
    public void CleanForEndOfChapter()
    {
        characters.Clear();
        filter = string.Empty;
    }

    public float Anim_ApplyNewSceneView()
    {
        // Lists the names of the characters that are not hidden. With A, B hidden, and C, the text
        // is "A, C". Forced emptiness shows nothing, whatever the list holds.
        txtCharacters.text = forceNoCharacters ? string.Empty : string.Join(", ", characters.FindAll(c => !c.hidden).ConvertAll(c => c.name));
        txtFilter.text = filter;
        // Returns zero, so a caller that waits for the change waits no time.
        return 0f;
    }
}
