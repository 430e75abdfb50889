/*
 * A scene singleton that flies small sprite particles from a start point to a target transform.
 * ShowAnimation starts one coroutine per particle. Each coroutine first bursts the sprite a short
 * random distance in a random direction, then moves it for one second along a curved path to the
 * target. On arrival it calls the caller's action, parks the sprite far off-screen and puts it
 * back in the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility;

public class RandomMoveControler : SingletonMonoBehaviour<RandomMoveControler>
{
    public UISprite obj;
    public Transform rootPanel;
    public AnimationCurve boomCurve, moveCurve;
    /// <summary>
    /// Each Vector2 is a range of x as minimum and y as maximum: burst duration in seconds, burst
    /// distance, and the sideways offset of the curve's control point.
    /// </summary>
    public Vector2 boomrandomTime = new Vector2(0.2f, 0.7f);
    public Vector2 boomRandmRange = new Vector2(0.13f, 0.5f);
    public Vector2 moveRandmPoint = new Vector2(0, 0.22f);

    private Vector3 endPoint;

    /// <summary>
    /// Sprites move from the pool to the in-use list in GetNewObj, and back when their coroutine
    /// ends.
    /// </summary>
    private List<UISprite> usingList = new List<UISprite>();
    private List<UISprite> poolList = new List<UISprite>();

    /// <summary>
    /// The end position is sampled once, so a target that moves during the flight is not followed.
    /// A count of 0 or less starts nothing, and the action is never called.
    /// </summary>
    public static void ShowAnimation(int id, int count, Vector3 startVector, Transform endTransform, Action action)
    {
        Vector3 endVector = endTransform.position;
        for (int i = 0; i < count; i++)
        {
            Instance.Boom(id, Instance.rootPanel, startVector, endVector, action);
        }
    }

    void Boom(int id, Transform panel, Vector3 vector, Vector3 endPoint, Action action)
    {
        UISprite obj = GetNewObj(panel);
        // Ids 0 to 4 set the gradient. Any other id keeps the gradient a reused sprite had from
        // its last flight, or the template's gradient.
        switch (id)
        {
            case 0:
                //白
                obj.gradientBottom = Color.white;
                obj.gradientTop = Color.white;
                break;
            case 1:
                //紫
                obj.gradientBottom = Color.magenta;
                obj.gradientTop = Color.magenta;
                break;
            case 2:
                obj.gradientBottom = Color.red;
                obj.gradientTop = Color.red;
                break;
            case 3:
                //渐变
                obj.gradientBottom = Color.red;
                obj.gradientTop = Color.green;
                break;
            case 4:
                obj.gradientBottom = Color.black;
                obj.gradientTop = Color.black;
                break;
        }

        obj.transform.parent = panel;
        obj.transform.position = vector;
        // The coroutine runs on the StaticUpdater singleton's MonoBehaviour, not on this
        // component.
        Singleton<StaticUpdater>.Instance.StartCoroutine(StartMove(obj, endPoint, action));
    }

    UISprite GetNewObj(Transform panel)
    {
        // The pool is taken from the front. A new sprite is cloned from the obj template under the
        // panel only when the pool is empty.
        if(poolList.Count > 0)
        {
            UISprite newobj = poolList[0];
            poolList.RemoveAt(0);
            usingList.Add(newobj);
            return newobj;
        }
        UISprite sprite = Instantiate(obj.gameObject, panel).GetComponent<UISprite>();
        usingList.Add(sprite);
        return sprite;
    }

    IEnumerator StartMove(UISprite sprite, Vector3 endPoint, Action action)
    {
        GameObject obj = sprite.gameObject;
        // A random unit direction in the xy plane. Its x sign later decides which side the return
        // path bows to.
        Vector3 randomVector = new Vector3(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value - 0.5f, 0).normalized;
        Vector3 boomEndPoint = obj.transform.position + randomVector * UnityEngine.Random.Range(boomRandmRange.x, boomRandmRange.y);
        bool isleft = randomVector.x < 0;
        Vector3 boomStartPoint = obj.transform.position;
        float currTime = 0; 
        float maxTime = UnityEngine.Random.Range(boomrandomTime.x, boomrandomTime.y);
        while (true)
        {
            currTime += Time.deltaTime;
            // Clamping makes the last frame sample the curve at exactly 1, so the burst ends on
            // boomEndPoint.
            if (currTime > maxTime)
            {
                currTime = maxTime;
            }
            obj.transform.position = (boomEndPoint - boomStartPoint) * boomCurve.Evaluate(currTime / maxTime) + boomStartPoint;
            yield return 0;
            if (currTime >= maxTime)
            {
                break;
            }
        }
        currTime = 0;
        maxTime = 1;
        // The control point is shifted horizontally: a left burst pushes it left of the target, a
        // right burst pushes it right.
        Vector3 randPoint = endPoint + Vector3.left * UnityEngine.Random.Range(moveRandmPoint.x, moveRandmPoint.y) * (isleft ? 1 : -1);
        while (true)
        {
            currTime += Time.deltaTime;
            if (currTime > maxTime)
            {
                currTime = maxTime;
            }
            float curr = moveCurve.Evaluate(currTime / maxTime);
            // Three nested lerps form a quadratic Bezier curve through randPoint, timed by
            // moveCurve over a fixed one second.
            Vector3 v1 = Vector3.Lerp(boomEndPoint, randPoint, curr);
            Vector3 v2 = Vector3.Lerp(randPoint, endPoint, curr);
            obj.transform.position = Vector3.Lerp(v1, v2, curr);
            yield return 0;
            if (currTime >= maxTime)
            {
                break;
            }
        }
        if (action != null)
        {
            action();
        }
        // The sprite is parked far away instead of being deactivated, so a pooled sprite needs no
        // reactivation when reused.
        obj.transform.position = Vector3.one * 10000;
        usingList.Remove(sprite);
        poolList.Add(sprite);
    }
}
