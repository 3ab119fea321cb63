// Stand-in for the Unity engine (UnityEngine): inspector and serialization attributes and the serialization callback.
// [SerializeField], [NonSerialized], [RequireComponent] and [DefaultExecutionOrder] are honoured (Instantiate, AddComponent,
// activation); the rest only decorate.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
    // Inspector decorations: the editor reads them; nothing does here.
    public abstract partial class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public partial class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public partial class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public partial class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class TextAreaAttribute : PropertyAttribute { }

    [AttributeUsage(AttributeTargets.Class)] public sealed partial class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        /// <summary>
        /// Only the one-type form exists in this stub, while Unity's attribute also has
        /// constructors taking two or three required component types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    /// <summary>The script's place in the execution order: lower first (Awake/OnEnable of the objects that go live together).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class DefaultExecutionOrder : Attribute
    {
        static readonly System.Collections.Generic.Dictionary<Type, int> s_Orders = new System.Collections.Generic.Dictionary<Type, int>();
        public DefaultExecutionOrder(int order) { this.order = order; }
        public int order { get; }
        internal static int Of(Component c)
        {
            var t = c.GetType();
            if (!s_Orders.TryGetValue(t, out var o))
                s_Orders[t] = o = (GetCustomAttribute(t, typeof(DefaultExecutionOrder), true) as DefaultExecutionOrder)?.order ?? 0;
            return o;
        }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed partial class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed partial class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed partial class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }

    /// <summary>Called around serialization: Instantiate calls OnBeforeSerialize on the original, OnAfterDeserialize on the copy.</summary>
    public partial interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public partial class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// This stub drops oldName, while Unity's attribute keeps it as its oldName property and
        /// uses it to load data saved under that old field name into the renamed field.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
