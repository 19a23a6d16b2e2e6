/*
 * One grid tile that animates colour changes. SetColor records the new colour and starts a spin
 * about the tile's up axis. Update keeps spinning it until the half turn is done, swapping to the
 * colour's sprite past the quarter turn. Sprites come from the content set for the player's
 * selected skin. START tiles cycle through the first infiniteColorNumber sprites, with the count
 * read from the GridManager on "UI".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace grid {
    public class Hexagon : MonoBehaviour {
        private bool _isDoneSpinning = true;
        public HexColor color = HexColor.INVISIBLE;

        private Sprite _pinkSprite;
        private Sprite _purpleSprite;
        private Sprite _greenSprite;
        private Sprite _blueSprite;
        private Sprite _orangeSprite;
        private Sprite _startSprite;
        private Sprite _invisiSprite;

        public bool visited;

        public bool flipped;

        private float rot;

        private bool isFadeOut;

        private Sprite[] allColors;
        private int currentColor;
        private float startTimer;
        private SpriteRenderer sr;
        GridManager gm;

        public void Awake() {
        }

        // Use this for initiaization
        public void Start() {
            PlayerService _playerService = ServiceManager.GetService<PlayerService>();
            IContent content = ServiceManager.GetService<ContentService>().GetContentSet((Skins)_playerService.SelectedSkin);
            List<Sprite> tiles = content.GetTiles();
            // The skin's tile list is read by position: 0 pink, 1 blue, 2 green, 3 purple, 4
            // orange, and START reuses the green sprite.
            _pinkSprite = tiles[0];
            _blueSprite = tiles[1];
            _greenSprite = tiles[2];
            _purpleSprite = tiles[3];
            _orangeSprite = tiles[4];
            _startSprite = tiles[2];
            // Ordered differently from the tile list: blue, purple, green, pink, orange. So START
            // tiles with 3 colours cycle blue, purple, green.
            allColors = new Sprite[] { _blueSprite, _purpleSprite, _greenSprite, _pinkSprite, _orangeSprite };
            startTimer = 0;
            sr = GetComponent<SpriteRenderer>();
            gm = GameObject.Find("UI").GetComponent<GridManager>();
        }

        /// <summary>
        /// Returns false and does nothing when the colour is unchanged, so a true result marks a
        /// real change.
        /// </summary>
        public bool SetColor( HexColor col ) {
            if( color == col ) {
                return false;
            }
            color = col;
            rot = 0;
            SpinBlock();
            _isDoneSpinning = false;
            return true;
        }

        public HexColor GetColor() {
            return color;
        }


        public void SetToFade() {
            isFadeOut = true;
        }

        /// <summary>
        /// Turns at 650 degrees per second, about 10.8 degrees a frame at 60 frames per second. The
        /// sprite swaps after 90 degrees, and the spin ends past 180 (about 0.28 seconds) with the
        /// rotation reset to identity.
        /// </summary>
        private void SpinBlock() {
            rot += Time.deltaTime * 650;
            transform.RotateAround( transform.position, transform.up, Time.deltaTime * 650 );

            if( rot > 90 ) {
                ChangeColor();
            }
            if( rot > 180 ) {
                _isDoneSpinning = true;
                rot = 0;
                transform.rotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// INVISIBLE and any colour without its own sprite share _invisiSprite.
        /// </summary>
        void ChangeColor() {
            if( color == HexColor.BLUE ) {
                sr.sprite = _blueSprite;
            }
            else if( color == HexColor.PINK ) {
                sr.sprite = _pinkSprite;
            }
            else if( color == HexColor.GREEN ) {
                sr.sprite = _greenSprite;
            }
            else if( color == HexColor.PURPLE ) {
                sr.sprite = _purpleSprite;
            }
            else if( color == HexColor.ORANGE ) {
                sr.sprite = _orangeSprite;
            }
            else if( color == HexColor.START ) {
                sr.sprite = _startSprite;
            }
            else if( color == HexColor.INVISIBLE ) {
                sr.sprite = _invisiSprite;
            }
            else {
                sr.sprite = _invisiSprite;
            }
        }

        /// <summary>
        /// Lowers the renderer alpha by 1 per second, clamped at 0, so a fully opaque tile fades in
        /// about 1 second.
        /// </summary>
        private IEnumerator FadeOut() {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            Color color = sr.color;

            while( color.a > 0.0f ) {
                color.a -= Time.deltaTime / ( 1.0f );

                if( color.a <= 0f ) {
                    color.a = 0;
                }
                sr.color = color;
                yield return null;
            }
        }

        private void Update() {
            if( color == HexColor.START ) {
                startTimer += Time.deltaTime;
                if( startTimer > 0.25f ) {
                    startTimer = 0;
                    // Wraps before reading, so only indices below infiniteColorNumber are shown.
                    // The sprite changes every 0.25 seconds.
                    if( currentColor >= gm.infiniteColorNumber ) {
                        currentColor = 0;
                    }
                    sr.sprite = allColors[ currentColor ];
                    currentColor++;
                }
            }
            if( !_isDoneSpinning ) {
                SpinBlock();
            }
            if( isFadeOut ) {
                StartCoroutine( "FadeOut" );
            }
        }
    }
}
