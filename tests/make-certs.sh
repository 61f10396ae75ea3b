#!/bin/bash
# Makes the test certificates in the stand-in's store folder $1: a CA (in Root) with
# its empty revocation list ca.crl, a signer and a recipient issued by it (with their
# keys in My, the recipient also in AddressBook), and a self-signed stranger (in
# AddressBook) whose key is in no store, only in stranger.pfx.
set -e
cd "$1"
mkdir -p CurrentUser/My CurrentUser/AddressBook CurrentUser/Root
# a name of its own, so that no CA of an earlier run that is still trusted is taken for it
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/O=ASClient Test/CN=ASClient Test CA $(openssl rand -hex 4)" \
    -keyout ca.key -out ca.crt 2>/dev/null
openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/C=RU/O=Elsewhere/OU=STRANGER01/CN=stranger" \
    -keyout stranger.key -out stranger.crt 2>/dev/null
openssl pkcs12 -export -in stranger.crt -inkey stranger.key -passout pass: \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -out stranger.pfx
# Mono's chain takes a CA's list in DER and by the CA's key identifier
printf '[ca]\ndatabase = index.txt\n[crl]\nauthorityKeyIdentifier = keyid:always\n' > ca.cnf
touch index.txt
openssl ca -gencrl -config ca.cnf -name ca -crlexts crl -keyfile ca.key -cert ca.crt -md sha256 -crldays 3650 \
    2>/dev/null | openssl crl -outform DER -out ca.crl
serial=16
for name in signer recipient; do
    serial=$((serial + 1))
    openssl req -newkey rsa:2048 -nodes -subj "/C=RU/O=ASClient Test/OU=${name^^}01/CN=$name" \
        -keyout $name.key -out $name.csr 2>/dev/null
    openssl x509 -req -in $name.csr -CA ca.crt -CAkey ca.key -set_serial $serial -days 3650 \
        -out $name.crt 2>/dev/null
    # Mono imports only the legacy PKCS#12 ciphers
    openssl pkcs12 -export -in $name.crt -inkey $name.key -passout pass: \
        -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -out CurrentUser/My/$name.pfx
done
cp ca.crt CurrentUser/Root/
cp recipient.crt stranger.crt CurrentUser/AddressBook/
