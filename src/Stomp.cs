/*
 * Stomp attack that spawns a row of StompColumn objects, one every _spawnColumnTimeDifference
 * seconds, up to _maxColumnCount. Each column has its own coroutine: it starts below the ground
 * line and rises for _columnLifeTime seconds before it is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Stomp : MonoBehaviour
{
    SpriteRenderer _spriteRenderer;
    [SerializeField]
    private float _spawnColumnTimeDifference = 0.3f;
    [SerializeField]
    private float _columnLifeTime;
    [SerializeField]
    private float _columnSpeed = 1;

    [SerializeField]
    private int _maxColumnCount;
    [SerializeField]
    private float _distanceBetweenColumns;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void StartStomp()
    {
        StartCoroutine(StartStompCoro());
    }

    private IEnumerator StartStompCoro()
    {
        for(int i = 0; i < _maxColumnCount; i++)
        {
            StartCoroutine(CreateColumn(i));

            yield return new WaitForSeconds(_spawnColumnTimeDifference);
        }
    }

    private IEnumerator CreateColumn(int columnIndex)
    {
        GameObject newColumn = Instantiate(Resources.Load<GameObject>("StompColumn"));
        // Column i sits (i+1) times _distanceBetweenColumns away in the facing direction. With a
        // spacing of 2, column 0 is at x+2, or x-2 when flipped. It starts half its height below
        // y-0.5.
        newColumn.transform.position = new Vector2(transform.position.x + (_spriteRenderer.flipX ? (_distanceBetweenColumns * (columnIndex + 1)) * -1 : _distanceBetweenColumns * (columnIndex + 1)), transform.position.y - 0.5f - newColumn.transform.localScale.y / 2);

        var curTime = 0f;

        while(curTime < _columnLifeTime)
        {
            // Rises toward this object's y plus the column's full height, recomputed every frame.
            newColumn.transform.position = Vector2.MoveTowards(newColumn.transform.position, new Vector2(newColumn.transform.position.x, transform.position.y + newColumn.transform.localScale.y), Time.deltaTime * _columnSpeed);

            curTime += Time.deltaTime;
            yield return new WaitForSeconds(0f);
        }

        Destroy(newColumn);
    }

    private void StopStomp()
    {

    }
}
