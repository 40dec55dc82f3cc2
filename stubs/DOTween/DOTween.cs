// Stand-in for the DOTween tweening library: the scripts import its namespace and call nothing in it.
namespace DG.Tweening
{
}
