// Stand-in for strange.io's [Inject] and [PostConstruct] (global namespace, as in strange): the
// injection binder fills [Inject] properties and then calls [PostConstruct] methods.
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class InjectAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Method)]
public class PostConstructAttribute : Attribute
{
}
