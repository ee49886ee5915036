/*
 * Holds per-chapter cursor art, size, selection offset and colours, looked up by cursor type. An
 * entry with UseTemplate set takes its sprites, size and offset from a template entry. That
 * template is reached through a static reference to the config whose GetCursor(Cursors) ran last.
 * The entry's colours stay its own.
 */
using UnityEngine;
using System;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "GAME/Port/Cursor Config")]
public class CursorConfig : ScriptableObject
{
    // Making these numbered just so I can keep track of frequently used cursors that might need to be removed or be duplicated
    public enum Cursors
    {
        // ------ GENERAL CURSORS ------
        General_BaseCursor = 0,
        
        // ------ FLORENCE CURSORS ------
        Adulthood_FlorenceHand = 10,
        /// <summary>
        /// Unity stores enum fields by numeric value, so renumbering an entry changes which cursor
        /// saved assets refer to.
        /// </summary>
        Adulthood_FlorenceChopsticks = 11,
        Memories_ChildFlorenceHand = 20,
        Music_CollectingNotes = 30,
        FirstDates_FlorenceHand = 50,
        Dreams_Circle = 60,
        Dreams_FlorenceHand = 61,
        Groceries_FlorenceHand = 90,
        Together_FlorenceHand = 110,
        Routine_FlorenceHand = 120,
        Erosion_FlorenceHand = 130,
        Erosion_FlorenceHandThemPanel_1 = 132,
        Erosion_FlorenceHandThemPanel_2 = 133,
        Erosion_FlorenceHandThemPanel_3 = 134,
        Erosion_FlorenceHandThemPanel_4 = 135,
        Fight_FlorenceHandMonochrome = 140,
        Fight_FlorenceHandColour = 141,
        Drifting_FlorenceHand = 150,
        MovingOut_FlorenceHand = 161,
        Fragments_FlorenceHand = 170,
        Fragments_FlorenceSketchHand = 171,
        Fragments_FlorenceColourHand = 172,
        LettingGo_FlorenceHand = 180,
        WakeUp_FlorenceHandMonoChrome = 190,
        WakeUp_FlorenceHandClock_1 = 191,
        WakeUp_FlorenceHandClock_2 = 192,
        WakeUp_FlorenceHandClock_3 = 193,
        WakeUp_FlorenceHandClock_4 = 194,
        WakeUp_FlorenceHandColoured = 195,
        MovingOn_FlorenceHand = 200,
        MovingOn_FlorenceHandGallery = 201,
        MovingOn_FlorenceHandFinal = 202,

        // ------ KRISH CURSORS ------
        Inspiration_KrishHand = 70,
        MovingIn_GenericCursor = 100,
        Erosion_KrishHand = 131,
        Fight_KrishHandMonochrome = 142,
        MovingOut_KrishHand = 160,
    }
    
    /// <summary>
    /// These positions index _templateCursors directly, so that array must list templates in this
    /// order.
    /// </summary>
    public enum TemplateCursors
    {
        FlorenceHand,
        KrishHand,
    }
    
    [Serializable]
    public struct CursorDetails
    {
        public Cursors Type;
        public TemplateCursors TemplateType;

        public bool UseTemplate;

        public TemplateCursors BaseTemplate;
        
        [FormerlySerializedAs("BaseSprite")]  [SerializeField] private Sprite _baseSprite;
        [FormerlySerializedAs("AnimationSprite")] [SerializeField] private Sprite _animationSprite;
        [FormerlySerializedAs("HoverStateSprite")] [SerializeField] private Sprite _hoverSprite;
        [FormerlySerializedAs("GrabStateSprite")] [SerializeField] private Sprite _grabSprite;

        /// <summary>
        /// Template lookups go through _instance, so they resolve against whichever config last
        /// answered GetCursor(Cursors), not necessarily the one holding this entry.
        /// </summary>
        public Sprite BaseSprite => UseTemplate ? _instance.GetCursor(BaseTemplate).BaseSprite : _baseSprite;
        public Sprite AnimationSprite => UseTemplate ? _instance.GetCursor(BaseTemplate).AnimationSprite : _animationSprite;
        public Sprite HoverSprite => UseTemplate ? _instance.GetCursor(BaseTemplate).HoverSprite : _hoverSprite;
        public Sprite GrabSprite => UseTemplate ? _instance.GetCursor(BaseTemplate).GrabSprite : _grabSprite;
        
        /// <summary>
        /// Range limits inspector values to 1 to 1000, but a default-constructed entry still has a
        /// size of 0.
        /// </summary>
        [FormerlySerializedAs("ControllerSprite")] [SerializeField] [Range(1f, 1000f)][Tooltip("The size of the cursor")]  private float _size;
        public float Size => UseTemplate ? _instance.GetCursor(BaseTemplate).Size : _size;
        [FormerlySerializedAs("ControllerOffset")] [SerializeField] [Tooltip("The offset of the selection point of the cursor")] private Vector2 _offset;
        public Vector2 Offset => UseTemplate ? _instance.GetCursor(BaseTemplate).Offset : _offset;
        
        /// <summary>
        /// Colours are never redirected to the template, even when UseTemplate is set.
        /// </summary>
        public Color HandColour;
        public Color SleeveColour;
        public Color BorderColour;
    }

    [SerializeField] private CursorDetails[] _templateCursors;
    [SerializeField] private CursorDetails[] _cursors;
    
    /// <summary>
    /// A linear search returns the first matching entry, so a duplicated type shadows later ones.
    /// It also sets _instance so that template-backed properties of the returned copy can resolve.
    /// </summary>
    public CursorDetails GetCursor(Cursors type)
    {
        _instance = this;
        
        foreach (var c in _cursors)
        {
            if (c.Type == type)
            {
                return c;
            }
        }

        // When nothing matches, the result is a default struct: Type reads as General_BaseCursor
        // (value 0), UseTemplate is false, sprites are null, size is 0 and the offset is zero.
        return new CursorDetails();
    }
    
    private static CursorConfig _instance;

    // Flash count for CursorManager.PlayAnimation on a powered press.
    public const int PowerPressed = 2;

    private CursorDetails GetCursor(TemplateCursors template) => _templateCursors[(int) template];
}
