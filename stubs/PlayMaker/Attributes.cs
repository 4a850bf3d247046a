// Stand-in for PlayMaker's editor attributes (ActionCategory, Tooltip, UIHint, ObjectType, RequiredField, Title, ArrayEditor) and their enums.
using System;

namespace HutongGames.PlayMaker
{
    public enum UIHint { Variable }
    public enum VariableType { Int }

    /// <summary>
    /// These constructors drop their arguments; PlayMaker's attributes keep them (category, tooltip
    /// text) for its editor.
    /// </summary>
    public sealed class ActionCategoryAttribute : Attribute { public ActionCategoryAttribute(string category) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }
    public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
    public sealed class ObjectTypeAttribute : Attribute { public ObjectTypeAttribute(Type objectType) { } }
    public sealed class RequiredFieldAttribute : Attribute { }
    public sealed class TitleAttribute : Attribute { public TitleAttribute(string text) { } }
    public sealed class ArrayEditorAttribute : Attribute { public ArrayEditorAttribute(VariableType variableType) { } }
}
