// Geometry.Geometry.cs imports Sytazo.Paint.Framework (015), which these tests do not load; the
// namespace is declared here so that file compiles on its own.
namespace Sytazo.Paint.Framework
{
}
