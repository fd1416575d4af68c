/*
 * Shows the key or gamepad button that opens the map next to the localized Map label. The label is
 * rebuilt at start, when options close and when the controller changes. While enabled it listens
 * to SystemEventData through KdSubject. It hides itself by CanvasGroup alpha while the map is
 * expanded and shows itself again afterwards. With no binding for the map action, both the text
 * and the button graphic are hidden.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Alvimex
{
    public class MapKeyText : MonoBehaviour, IObserver<SystemEventData>, ObserverBase {
        [SerializeField] private ControllerButtonDisplay controllerButton;
        [SerializeField] private TextMeshProUGUI keyText;
        [SerializeField] private BlinkColor blinkColor;
        [SerializeField] private float space;
        private CanvasGroup canvasGroup;
        
        private void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            SetText();
        }

        void SetText()
        {
            var action = InputManager.Inst.Map; 
            
            if (string.IsNullOrEmpty(KeyConverter.GetInputDisplayText(action))){
                controllerButton.gameObject.SetActive(false);
                keyText.text = "";
                return;
            }
            if (InputManager.Inst.UsingController){
                keyText.text = LangManager.Inst.GetWord("Map");
                controllerButton.gameObject.SetActive(true);
                controllerButton.Set(action);
                // Places the button to the left of the label: X equals minus the label's preferred
                // width minus space, e.g. 90 and 10 give -100.
                controllerButton.GetComponent<RectTransform>().SetAnchoredPositionX(-keyText.preferredWidth - space);
            }
            else{
                controllerButton.gameObject.SetActive(false);
                keyText.text = KeyConverter.GetInputDisplayText(InputManager.Inst.Map) + " : " + LangManager.Inst.GetWord("Map");
            }
        }
        
        public void OnTrigger(SystemEventData eventData)
        {
            if(eventData.eventType == SystemEventTypes.OptionEnd){
                SetText();
            }
            else if (eventData.eventType == SystemEventTypes.MapExpandStart){
                // Blinking is stopped and the colour reset to white; nothing here turns the blink
                // back on.
                blinkColor.enabled = false;
                keyText.color = Color.white;
                canvasGroup.alpha = 0;
            }
            else if (eventData.eventType == SystemEventTypes.MapExpandEnd){
                canvasGroup.alpha = 1;
            }
            else if (eventData.eventType == SystemEventTypes.ControllerChange){
                SetText();
            }
        }
        
        protected virtual void OnEnable()
        {
            KdSubject.AddListener<SystemEventData>(this);
        }
        
        private void OnDisable()
        {
            KdSubject.RemoveListener<SystemEventData>(this);
        }
    }
}
