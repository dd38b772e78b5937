// Stand-in for the CAD host's .NET API (IJCAD: Itjp.Ijcad.*, GstarCAD: GrxCAD.*), not the host itself.
// Namespaces the plug-ins import without taking a type from them: each holds only a marker, so it exists.

#if IJCAD
namespace Itjp.Ijcad
#else
namespace GrxCAD
#endif
{
    namespace Colors { static class Marker { } }
    namespace Windows { static class Marker { } }
    namespace Publishing { static class Marker { } }
    namespace LayerManager { static class Marker { } }
    namespace GraphicsInterface { static class Marker { } }
    namespace DatabaseServices.Filters { static class Marker { } }
}
