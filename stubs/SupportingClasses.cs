// Stand-in for the Drarora modelling tool's model library (host): the namespace of the runtime support classes.
namespace Drarora.SupportingClasses
{
    public static class Ocl
    {
    }
}
