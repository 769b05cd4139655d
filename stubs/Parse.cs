// Stand-in for the Parse SDK: the debug panel names its namespace and calls nothing in it.
namespace Parse
{
}
