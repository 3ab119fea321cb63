using UnityEngine;
using System.Collections.Generic;

public class CarHudMark : MonoBehaviour {
    /// <summary>
    /// Прототип элемента хвоста, который будет клониться в столько экземпляров, сколько указано в tailNum
    /// </summary>
    public GameObject tailProto;
    /// <summary>
    /// Кол-во повторений объекта каждый step и наибольшее отдаление от основного объекта
    /// </summary>
    private int tailNum = 15;
    /// <summary>
    /// Коллекция из объектов-наследников предыдущих позиций маркера
    /// </summary>
	private List<GameObject> tailCollection = new List<GameObject>();
    /// <summary>
    /// Массив из последних позиций выделенных объектов
    /// </summary>
	private Vector3[] lastPositions;
    /// <summary>
    /// Время бездействия маркера
    /// </summary>
	private float elapsed = 0;
    /// <summary>
    /// Время задержки
    /// </summary>
	private float step = 0.2f;
	/// <summary>
	/// Длина хвоста
	/// </summary>
	private float maxS = 0.1f;

	// Use this for initialization
	void Start () {
        #region Создаём хвост
        // Each tail copy is a child of the marker with a local rotation of identity and a scale of
        // one.
        for (int i = 0; i < tailNum; i++){
            var tempObj = (GameObject)Instantiate(tailProto);
            tempObj.transform.parent = transform;
            tempObj.transform.localRotation = Quaternion.identity;
            tempObj.transform.localScale = Vector3.one;
            tailCollection.Add(tempObj);
        }
        #endregion
        #region Расчёт Depth и цвета
        var depth = GetComponent<UISprite>().depth;
		lastPositions = new Vector3[tailCollection.Count];
		for (int i = 0; i < lastPositions.Length; i++){
            var tempColor = tailCollection[i].GetComponent<UISprite>().color;
            // Each later tail element is drawn one depth below the one before, with 0.05 less red
            // and 0.1 less alpha. Element 9 therefore ends up 0.9 less opaque.
            tempColor.r -= 0.05f * i;
            tempColor.a -= 0.1f*i;
            tailCollection[i].GetComponent<UISprite>().color = tempColor;
            tailCollection[i].GetComponent<UISprite>().depth = depth - i - 1;
		}
		#endregion
		ResetPositions();
	}

	public void ResetPositions(){
		for (int i = 0; i < lastPositions.Length; i++){
			lastPositions[i] = transform.position;
		}
	}

	// Update is called once per frame
	void Update () {
		elapsed += Time.deltaTime;
		// A jump larger than maxS collapses the tail onto the marker so it does not smear across
		// the screen.
		if (transform.position.Distance2(lastPositions[0]) > maxS){
			ResetPositions();
			elapsed = 0;
		}
		// Every step seconds the history shifts by one slot. The oldest position is dropped and
		// the current one goes into slot 0.
		if (elapsed >= step) {
			for (int i = lastPositions.Length-1; i > 0; i--)
				lastPositions[i] = lastPositions[i - 1];
			lastPositions[0] = transform.position;
			for (int i = 0; i < lastPositions.Length; i++){
                tailCollection[i].transform.position = lastPositions[i];
			}
			elapsed = 0;
		}
	}
}
