#!/usr/bin/env python3
"""Stand-in for the maker's web services that HMark talks to: sign-in, user profile and visitor
registration, the tool-website link, the first-time check and its sync, avatars and template upload.
Answers are computed from the request and accounts.json; uploads and visitors go to the store folder.
Python standard library only, bound to 127.0.0.1. Prints one line for each request it handles."""
import argparse, base64, json, os, secrets, tempfile, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
with open(os.path.join(HERE, "accounts.json"), encoding="utf-8") as f:
    DATA = json.load(f)
tokens, synced = {}, set()


def find(field, value):
    return next((a for a in DATA["accounts"] if value and a[field] == value), None)


class Handler(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def reply(self, body, outcome, kind="application/json"):
        body = body if kind != "application/json" else json.dumps(body, ensure_ascii=False).encode()
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)
        print(f"{self.path} fun={self.form.get('fun', '')} {outcome}", flush=True)

    def do_GET(self):
        self.form = {}
        if self.path.startswith("/head/"):
            with open(os.path.join(HERE, "head.png"), "rb") as f:
                return self.reply(f.read(), "avatar", "image/png")
        self.send_error(404)

    def do_POST(self):
        raw = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode()
        self.form = {k: v[0] for k, v in urllib.parse.parse_qs(raw, keep_blank_values=True).items()}
        route = {"/account": self.account, "/toolwebsite": self.tool_website, "/firsttime": self.first_time,
                 "/synchronous": self.synchronous, "/template": self.template}.get(self.path)
        if route is None:
            return self.send_error(404)
        route()

    def refuse(self, reason):
        self.reply({"Success": "false", "Reason": reason}, "refused: " + reason)

    def account(self):
        fun = self.form.get("fun")
        if fun == "Login":
            field = "email" if self.form.get("accountType") == "email" else "phone"
            user = find(field, self.form.get(field))
            if user is None or user["password"] != self.form.get("password"):
                return self.refuse("Wrong account or password.")
            tokens[user["userid"]] = secrets.token_hex(16)
            data = {k: user[k] for k in ("userid", "phone", "email", "username")}
            data.update(token=tokens[user["userid"]], head_pic=f"http://{self.headers['Host']}/head/{user['userid']}.png")
            return self.reply({"Success": "true", "Reason": "", "data": data}, "signed in " + user["userid"])
        if fun == "user.profile":
            user = find("userid", self.form.get("userId"))
            if user is None:
                return self.refuse("Unknown user.")
            return self.reply({"Success": "true", "Reason": "", "data": {"nickname": user["nickname"]}}, "profile " + user["userid"])
        if fun == "Registration":
            visitor = self.form.get("tourist_num", "")
            path = os.path.join(STORE, "visitors.txt")
            seen = open(path, encoding="utf-8").read().split() if os.path.exists(path) else []
            if visitor not in seen:
                with open(path, "a", encoding="utf-8") as f:
                    f.write(visitor + "\n")
            return self.reply({"Success": "true", "Reason": ""}, "visitor " + visitor)
        self.refuse("Unknown function.")

    def tool_website(self):
        language = self.headers.get("Language", "")
        entries = DATA["websites"].get(language, DATA["websites"]["en-us"])
        self.reply({"data": entries}, "websites for " + language)

    def token_of(self):
        """The user whose token the request carries; otherwise answers 401 and gives None."""
        userid = self.form.get("userid")
        if userid in tokens and tokens[userid] == self.headers.get("Auth-Token"):
            return userid
        self.reply({"code": 401, "message": "Invalid token."}, "bad token")

    def first_time(self):
        userid = self.token_of()
        if userid is None:
            return
        code = "10006" if userid in synced else "10005"
        self.reply({"code": 200, "data": {"code": code}}, f"user {userid} code {code}")

    def synchronous(self):
        userid = self.token_of()
        if userid is None:
            return
        synced.add(userid)
        self.reply({"code": 200, "data": {"code": "10021"}}, f"user {userid} synchronised")

    def template(self):
        userid, name = self.form.get("userid"), self.form.get("name", "")
        if find("userid", userid) is None:
            return self.refuse("Unknown user.")
        if not self.form.get("template") or not name:
            return self.refuse("No template.")
        folder = os.path.join(STORE, userid)
        os.makedirs(folder, exist_ok=True)
        for field, suffix in (("template", ".HMark"), ("preview", ".bmp")):
            with open(os.path.join(folder, name + suffix), "wb") as f:
                f.write(base64.b64decode(self.form.get(field, "")))
        with open(os.path.join(folder, name + ".json"), "w", encoding="utf-8") as f:
            json.dump({"width": int(self.form["width"]), "height": int(self.form["height"])}, f)
        self.reply({"Success": "true", "Reason": ""}, f"stored {userid}/{name}")


if __name__ == "__main__":
    parser = argparse.ArgumentParser(description=__doc__)
    parser.add_argument("--port", type=int, default=5800)
    parser.add_argument("--store", default=os.path.join(tempfile.gettempdir(), "hmark-store"))
    args = parser.parse_args()
    STORE = args.store
    os.makedirs(STORE, exist_ok=True)
    print(f"serving on 127.0.0.1:{args.port}, store {STORE}", flush=True)
    ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
