// Staff passwords in the browser (scheme of code_src.utility): the typed password never leaves the page.
// PwdEncrypt puts H = hex SHA-256(password) into the hidden field, or with rnd (the session random of
// Session["sn_rnd"]) hex SHA-256(uppercase H + rnd); PwdComplexity puts "POK" into its hidden field when
// the password has at least 8 characters with a letter, a digit and a special character.

// Uppercase hex SHA-256 of the UTF-8 bytes of text.
function PwdSha256(text) {
    var b = unescape(encodeURIComponent(text)), n = b.length, k = [], h = [], w = [], i, j, p, t, u;
    for (p = 2; k.length < 64; p++) {           // constants: fractions of the roots of the first primes
        for (i = 2; i * i <= p && p % i; i++);
        if (i * i > p) {
            if (h.length < 8) h.push(Math.pow(p, 1 / 2) * 4294967296 | 0);
            k.push(Math.pow(p, 1 / 3) * 4294967296 | 0);
        }
    }
    var l = ((n + 8) >> 6) + 1 << 4;            // padded length in 32-bit words
    for (i = 0; i < l; i++) w[i] = 0;
    for (i = 0; i < n; i++) w[i >> 2] |= b.charCodeAt(i) << (24 - (i & 3) * 8);
    w[n >> 2] |= 0x80 << (24 - (n & 3) * 8);
    w[l - 1] = n * 8;
    function r(x, c) { return x >>> c | x << 32 - c; }
    for (j = 0; j < l; j += 16) {
        var a = h.slice(0), m = w.slice(j, j + 16);
        for (i = 0; i < 64; i++) {
            if (i >= 16) {
                t = m[i - 15]; u = m[i - 2];
                m[i] = m[i - 16] + (r(t, 7) ^ r(t, 18) ^ t >>> 3) + m[i - 7] + (r(u, 17) ^ r(u, 19) ^ u >>> 10) | 0;
            }
            t = a[7] + (r(a[4], 6) ^ r(a[4], 11) ^ r(a[4], 25)) + (a[4] & a[5] ^ ~a[4] & a[6]) + k[i] + m[i] | 0;
            u = (r(a[0], 2) ^ r(a[0], 13) ^ r(a[0], 22)) + (a[0] & a[1] ^ a[0] & a[2] ^ a[1] & a[2]) | 0;
            a.unshift(t + u | 0);
            a[4] = a[4] + t | 0;
            a.pop();
        }
        for (i = 0; i < 8; i++) h[i] = h[i] + a[i] | 0;
    }
    for (t = '', i = 0; i < 8; i++) t += ('0000000' + (h[i] >>> 0).toString(16)).slice(-8);
    return t.toUpperCase();
}

// sourceId: the password box; flag: true replaces the typed password in the box by a mask so that it is not
// posted; userFieldId: the user-name field (the hash does not use it); targetHiddenId: gets the hash.
function PwdEncrypt(sourceId, flag, userFieldId, targetHiddenId, rnd) {
    var s = document.getElementById(sourceId), d = document.getElementById(targetHiddenId);
    if (!s || !d) return true;
    if (s.value === '') { d.value = ''; return true; }
    if (s.getAttribute('data-pwd-mask') === s.value) return true;   // hashed already, the box shows the mask
    var hash = PwdSha256(s.value);
    d.value = rnd === undefined || rnd === null || rnd === '' ? hash : PwdSha256(hash + rnd);
    if (flag) {
        s.value = new Array(s.value.length + 1).join('*');
        s.setAttribute('data-pwd-mask', s.value);
    }
    return true;
}

function PwdComplexity(sourceId, targetHiddenId) {
    var s = document.getElementById(sourceId), d = document.getElementById(targetHiddenId), v = s ? s.value : '';
    if (!d || (s && s.getAttribute('data-pwd-mask') === v)) return true;
    d.value = v.length >= 8 && /[A-Za-z]/.test(v) && /[0-9]/.test(v) && /[^A-Za-z0-9]/.test(v) ? 'POK' : 'PNOK';
    return true;
}
