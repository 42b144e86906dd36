// Stand-in for Unity's engine (UnityEngine), not Unity itself: an orthographic camera on a screen of
// 800 by 600 pixels. Screen point (sx, sy) lies at
//   position + right * (sx - 400) / 300 * orthographicSize + up * (sy - 300) / 300 * orthographicSize,
// its ray goes along forward, and WorldToScreenPoint maps back, with the depth along forward as z.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float HalfWidth = 400, HalfHeight = 300;
        public float orthographicSize = 5;

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position
            + transform.right * ((pos.x - HalfWidth) / HalfHeight * orthographicSize)
            + transform.up * ((pos.y - HalfHeight) / HalfHeight * orthographicSize), transform.forward);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var d = position - transform.position;
            return new Vector3(HalfWidth + Vector3.Dot(d, transform.right) / orthographicSize * HalfHeight,
                HalfHeight + Vector3.Dot(d, transform.up) / orthographicSize * HalfHeight, Vector3.Dot(d, transform.forward));
        }
    }
}
