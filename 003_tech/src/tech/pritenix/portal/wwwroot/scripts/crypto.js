// IV (16 B) ‖ AES-256-CBC-PKCS7 → the plain bytes as a Blob (the callers unzip them)
export async function decryptAesCbcPkcs7ToBlob(data, keyHex) {
    const bytes = data instanceof Uint8Array ? data : new Uint8Array(data);
    const raw = new Uint8Array(keyHex.match(/../g).map(h => parseInt(h, 16)));
    const key = await crypto.subtle.importKey('raw', raw, 'AES-CBC', false, ['decrypt']);
    const plain = await crypto.subtle.decrypt({ name: 'AES-CBC', iv: bytes.subarray(0, 16) }, key, bytes.subarray(16));
    return new Blob([plain]);
}
