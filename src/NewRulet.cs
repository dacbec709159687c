/*
 * Spins a ring of num_items textured items laid out on an ellipse and reports which item stops in
 * front. StartRotation gives a random speed. Update then advances offset and multiplies speed by
 * speed_decrease each frame, ticking a sound and the button's Animator whenever a slot boundary
 * passes. Once speed drops under min_speed, the result is computed and later frames ease offset to
 * the slot's exact angle before calling God.ui.wheel.EndRotation. tex needs at least num_items
 * textures.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewRulet : MonoBehaviour {

	public GameObject itemPrefab;
	public int num_items = 7;
	public float radius = 4;
	public float min_fade_factor = 0.2f;
	public float min_scale_factor = 0.2f;
	public float vertical_displacement_factor = 0.2f;
	public float speed_decrease = 0.96f;
	public float min_speed = 0.1f;
	public float fix_speed = 8;
	public float aspect_ratio = 1.2f;

	public Button buttonWheel;

	private GameObject[] items;
	public Texture[] tex;

	private float speed = 0;
	private float offset = 0;
	private bool fix = false;
	private float dest_offset;
	public int item_result;
	private bool isRotating =  false;

	float lastJump;

	private float anguloPerfecto;


	// Use this for initialization
	void Start () {
		items = new GameObject[num_items];
		for (int i = 0; i < num_items; ++i) {
			items[i] = (GameObject)Instantiate(itemPrefab, Vector3.zero, Quaternion.identity);
			items[i].renderer.materials[0].SetTexture("_MainTex",tex[i]);
			items[i].transform.SetParent(transform);
		}

		// Angle per slot; 7 items give about 0.898 radians.
		anguloPerfecto = (Mathf.PI  * 2) /  num_items;

		setPosition();
	}

	/// <summary>
	/// Update is called once per frame
	/// </summary>
	void Update () {
		if (speed > 0) {
			offset += speed * Time.deltaTime;
			setPosition();
			speed *= speed_decrease;
			if (speed < min_speed) {
				speed = 0;
				// Shifting by half a slot rounds to the nearest slot. With 7 items and offset 10:
				// offseted is 10.449, weight 0.663 and floor(4.64) is 4, so item_result is 7-4 =
				// 3. Offset rewraps to 3.717 and dest_offset is 4/7·2π ≈ 3.590. The modulo turns
				// the case 7-0 into 0.
				float offseted = offset + Mathf.PI / num_items;
				float weight = (offseted / (2*Mathf.PI)) - (int)(offseted / (2*Mathf.PI));
				item_result = (int)(weight * num_items);
				item_result = num_items - item_result;
				item_result = item_result % num_items;
				offset = weight * Mathf.PI * 2  -Mathf.PI / num_items;
				dest_offset = ((int)(weight * num_items)) / (float)(num_items) * Mathf.PI * 2;
				fix = true;
			}
			float jump = (Mathf.Floor((offset - (anguloPerfecto/2)) / anguloPerfecto) % 7);

			if(lastJump != jump) {
				God.sound.playSound("paso_ruleta");

				buttonWheel.gameObject.GetComponent<Animator>().Play("Idle");
				buttonWheel.gameObject.GetComponent<Animator>().Play("Wheel");
				lastJump = jump;
			}
		} else {
			if (fix) {
				offset = Mathf.Lerp (offset, dest_offset, Time.deltaTime * fix_speed);
				setPosition();
				// Within 0.001 radians the snap ends and isRotating clears, so StartRotation
				// accepts a new spin.
				if (Mathf.Abs(offset - dest_offset) < 0.001f) {
					fix = false;
					God.ui.wheel.EndRotation(item_result);
					isRotating=false;
				}
			}
		}
	}

	public void StartRotation() {
		if(!isRotating) {
			this.gameObject.SetActive(true);
			// The int overload excludes the upper bound, so the start speed is a whole number from
			// 10 to 29.
			speed = Random.Range(10,30);
			isRotating = true;
		}

	}

	private void setPosition() {
		for (int i = 0; i < num_items; ++i) {
			// With angle θ = 2πi/n + offset, fade is 1 at θ = 0 and 0 at θ = π. The front item is
			// fully opaque at scale 1, while the back one gets alpha min_fade_factor and scale
			// min_scale_factor.
			float fade_factor = (Mathf.Cos (2*Mathf.PI * (float)(i) / num_items + offset) + 1)/2;
			items [i].transform.localPosition = new Vector3 (Mathf.Sin (2 * Mathf.PI * (float)(i) / (float)(num_items) + offset) * radius, -Mathf.Cos (2 * Mathf.PI * (float)(i) / (float)(num_items) + offset) * radius * vertical_displacement_factor,  -Mathf.Cos (2 * Mathf.PI * (float)(i) / (float)(num_items) + offset) * radius);
			items [i].renderer.materials[0].SetColor ("_Color", new Color (1, 1, 1, Mathf.Lerp (min_fade_factor, 1, fade_factor)));
			fade_factor = fade_factor*(1-min_scale_factor) + min_scale_factor;
			items [i].transform.localScale = new Vector3 (fade_factor, fade_factor * aspect_ratio, fade_factor);
		}
	}

	public void hide() {
		this.gameObject.SetActive (false);
	}

	public void show () {
		this.gameObject.SetActive (true);
	}
}
