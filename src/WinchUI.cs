using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WinchUI : MonoBehaviour
{

    [Tooltip("Кнопка запуска выбора цеелй")]
    [SerializeField]
    private GameObject _winchButton;

    [Tooltip("Кнопки управления лебедкой: подтянуть, отпустить, etc")]
    [SerializeField]
    private GameObject _controllButtons;

    [Tooltip("Префаб кнопки-цели")]
    [SerializeField]
    private GameObject _targetButtonPrefab;
    [SerializeField]
    private GameObject m_DistanceErrorUI;
    [SerializeField]
    private GameObject m_CarErrorUI;

    private Winch _winch;

    public Winch Winch
    {
        get
        {
            // Looks up the Player tag on every access; it throws if there is no object with that
            // tag or no Winch on it.
            return GameObject.FindGameObjectWithTag("Player").GetComponent<Winch>();
        }
    }

    //Кэширование

    Canvas _canvas;
    public Canvas Canvas
    {
        get
        {
            if (_canvas == null)
            {
                _canvas = transform.root.GetComponent<Canvas>();
            }
            return _canvas;

        }
    }

    void OnDestroy()
    {
        Destroy(_controllButtons);
        Destroy(_winchButton);
        // Pooled buttons are children of the root canvas, so they would stay after this object is
        // destroyed unless removed here.
        foreach (RectTransform rt in _targetButtonsPool)
        {
            Destroy(rt.gameObject);
        }
    }

    #region Отображение и кнопка вызова
    /// <summary>
    /// Отобразить возможные цели
    /// </summary>
    public void ShowTargetsUI()
    {
        _winchButton.SetActive(false);
        _controllButtons.SetActive(false);
        HideTargetsUI();
        // Waits half a second, so the click that opened targeting is not read as a target choice.
        Invoke("showInvoke", 0.5f);
    }

    void showInvoke()
    {
        CancelInvoke("showInvoke");
        // The handle is kept so HideTargetsUI can stop picking.
        _doShowTargetsUI = StartCoroutine(DoShowTargetsUI());
    }
    #endregion

    Coroutine _doShowTargetsUI;
    /// <summary>
    /// Спрятать возможные цели
    /// </summary>
    public void HideTargetsUI()
    {
        if (_doShowTargetsUI != null)
        {
            StopCoroutine(_doShowTargetsUI);
        }

    }

    #region Выбор цели и отмена
    // Произошел выбор целаю скрываем возможные цели и начинаем тащить
    public void OnTargetSelect(WinchTarget target)
    {
      
        HideTargetsUI();
        Winch.Target = target;
        _controllButtons.SetActive(true);
    }

    // Произошел выбор цели (в трех мерном мире),
    // скрываем возможные цели и начинаем тащить
    public void OnTargetSelect(Vector3 targetPosition)
    {
        HideTargetsUI();
        // Setting the position makes a kinematic temporary target that the hook follows.
        Winch.positionTarget = targetPosition;
        Winch.viewRope(true);
        _controllButtons.SetActive(true);

        OnReelUpStart();
        if (SceneManager.GetActiveScene().name == ("tutorial") && UI_Tutorial.instance != null)
            UI_Tutorial.instance.nextStepIF(20);
    }

    // Нажата кнопка начала вытягивания
    public void OnReelUpStart()
    {

        Winch.ReelUp();
    }

    // Нажата кнопка остановки вытягивания
    public void OnReelStop()
    {
        Winch.StopReel();
    }


    // Нажата кнопка начала разматывания
    public void OnReelDownStart()
    {
        Winch.ReelDown();
    }

    // Нажата кнопка отмены вытягивания
    public void OnCancel()
    {
        Winch.Target = null;
        _controllButtons.SetActive(false);
        _winchButton.SetActive(true);
        Winch.viewRope(false);
    }
    #endregion

    # region  Доступные машины для зацепа
    /// <summary>
    /// Получить свободную кнопку из пула,
    /// если не нашлось, создать новую
    /// </summary>
    /// <returns>The RectTransform of pull target button.</returns>
    List<RectTransform> _targetButtonsPool = new List<RectTransform>();
    private RectTransform GetTargetButton()
    {
        foreach (RectTransform rt in _targetButtonsPool)
        {
            // An inactive button is free to reuse.
            if (!rt.gameObject.activeSelf)
            {
                return rt;
            }
        }
        //Иначе добавим новую
        GameObject go = Instantiate(_targetButtonPrefab);
        go.transform.SetParent(Canvas.transform);
        go.transform.localScale = Vector3.one;
        RectTransform rTrans = go.GetComponent<RectTransform>();
        rTrans.localPosition = Vector3.zero;
        _targetButtonsPool.Add(rTrans);
        return rTrans;
    }
    #endregion

    /// <summary>
    /// Показать кнопки выбора цели и кнопки управления
    /// </summary>
    /// <returns>The show targets U.</returns>
    IEnumerator DoShowTargetsUI()
    {
        while (true)
        {
            if (Input.GetKeyDown(KeyCode.Mouse1)) //Нажатие ПКМ
            {
                //Получение луча в мышиную точку
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                //Бросок луча
                if (Physics.Raycast(ray, out hit, 1000))
                {
                    // Если указанная точка за дальностью троса, не срабатывает
                    if (hit.distance > Winch.MaxDistance)
                    {
                        m_DistanceErrorUI.SetActive(true);
                        _controllButtons.SetActive(false);
                    }

                    // Нельзя подать трос на свою же машину
                  else if (hit.collider.transform.root.gameObject.GetComponent<RCC_CarControllerV3>())
                    {
                        m_DistanceErrorUI.SetActive(false);
                        m_CarErrorUI.SetActive(true);
                        _controllButtons.SetActive(false);
                    }

                    else
                    {
                        m_DistanceErrorUI.SetActive(false);
                        m_CarErrorUI.SetActive(false);
                        //Выводим трос на указанную точку
                        OnTargetSelect(hit.point);
                    }
                }
            }
            // Keeps checking every frame until HideTargetsUI stops it, including after a target
            // has been chosen.
            yield return null;
        }
    }
}
